/*
 * Fills the six menu labels with Spanish text in the constructor, each assignment writing its own
 * field.
 */
namespace Core.Text.Menus
{
    public class Spanish : AbstractBaseClass
    {
        public Spanish()
            : base()
        {
            MEASUREMENT_OPTIONS = "Seleccionar modelo";
            BROWSE_RECORDS = "Explorar mediciones";
            SETUP = "Configuración del equipo";
            LOAD_APP = "Load Application";
            DEFAULT_LOT = "Lote para nuevas mediciones";
            UPLOAD_TO_FRUITMAPS = "Subir a OrchardHub.example";
        }
    }
}
