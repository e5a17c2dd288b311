/*
 * Sets the Spanish setup menu text in the constructor: an empty-archive notice, fourteen menu item
 * labels and a prompt for the name of a new archive folder.
 */
namespace Core.Text.Menus.Setup
{
    public class Spanish : AbstractBaseClass
    {
        public Spanish()
            : base()
        {
            NO_RECORDS_TO_ARCHIVE = "No hay registros para archivar.";

            ARCHIVE_MEASUREMENTS = "Archivar mediciones";
            DATE_AND_TIME = "Fecha y hora";
            TRAINING_SETS = "Conjuntos de entrenamiento";
            GPS_RECEIVER = "Opciones de GPS";
            KEYPAD_SOUNDS = "Sonido de botones";
            NOTIFICATION_SOUNDS = "Sonido de notificación";
            BACKLIGHT_INTENSITY = "Intensidad de pantalla";
            USBMODE = "Modo de USB";
            LANGUAGE = "Lenguaje";
            FACTORY_SETUP = "Opciones de fábrica";
            PASSCODE = "Código";
            WIRELESSNETWORK = "Red inalámbrica";
            LOT_AND_SAMPLE_NO = "# de lote y muestra";
            RECORD_PREFIX = "Prefijo de grabación";

            // The two literals are joined with +, and the first ends in \n, so the prompt is one
            // string shown on two lines. Each line is longer than its English counterpart.
            ENTER_FOLDER_NAME_PROMPT =
                  "Escriba el nombre que se usará\n"
                + "para esta nueva carpeta de archivo.";
        }
    }
}
