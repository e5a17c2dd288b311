/*
 * Fills the six menu labels in the constructor. LOAD_APP is assigned before SETUP, which has no
 * effect because each line sets its own field.
 */
namespace Core.Text.Menus
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            MEASUREMENT_OPTIONS = "Selecionar modelo";
            BROWSE_RECORDS = "Procurar medições";
            LOAD_APP = "Load Application";
            SETUP = "Instrumento de configuração";
            DEFAULT_LOT = "Lote padrão para novas medições";
            UPLOAD_TO_FRUITMAPS = "Upload para OrchardHub.example";
        }
    }
}
