/*
 * Builds the Spanish phrase pack, which Phrases.Set stores in Phrases.Common when SPANISH is
 * chosen. The constructor sets the same fields as the English pack in this namespace, with Spanish
 * text. Swapping which pack is current changes every phrase at once without touching the field
 * names. Multi-part messages use the same numbered _LINE_ fields and embedded \n breaks as the
 * English pack.
 */
namespace Core.Text
{
    public class Spanish : AbstractBaseClass
    {
        public Spanish()
            : base()
        {
            FRUITMAPS_UPLOADING = "Cargando...";
            FRUITMAPS_PROCESSING_MEASUREMENT = "Procesando la medida";
            FRUITMAPS_ERROR_UPLOADING = "ERROR AL CARGAR";
            FRUITMAPS_ERROR_UPLOADING_DEVICE_UNKNOWN = "Dispositivo desconocido";
            FRUITMAPS_ERROR_UPLOADING_LINE_1 = "Este dispositivo no se ha registrado en OrchardHub.example";
            FRUITMAPS_ERROR_UPLOADING_LINE_2 = "proceda a su cuenta en OrchardHub.example y añade este";
            FRUITMAPS_ERROR_UPLOADING_LINE_3 = "instrumento como dispositivo y vuelva a intentarlo.";
            FRUITMAPS_UPLOAD_TO = "Cargar a OrchardHub.example";
            FRUITMAPS_UPLOADED = "Cargardo";

            // Several short labels run longer than their English forms, for example Lote against
            // Lot and Desconocido against Unknown. A layout sized to the English words must also
            // fit these.
            DM = "MS";
            EST_INTERNAL_TEMP = "Est. de temperatura interna:";
            MEASURE_OTHER_LOCATION = "Mida en otro lugar u otra fruta!";
            HIGH_CONFIDENCE = "Alta confianza";
            LOW_CONFIDENCE = "Baja confianza";
            READING_GPS = "Adquiriendo GPS";
            UNKNOWN = "Desconocido";
            // Both splash prefixes are Pulse, and each suffix starts in lower case, continuing the
            // sentence its prefix begins.
            SPLASH_BUTTON_1_PREFIX = "Pulse";
            SPLASH_BUTTON_1_SUFFIX = "para grabar una medida";
            SPLASH_BUTTON_2_PREFIX = "Pulse";
            SPLASH_BUTTON_2_SUFFIX = "para mirar el menú principal";
            READY = "Listo";
            OF = "de";
            LOT = "Lote";
            LOCK = "adquirido";
            RECORDS = "Medidas";
            AVG_DM_PERC = "Promedio";
            STDEV = "Desv Est";
            // Each \\ is one backslash, so after the \n the second line reads e.g.
            // Granja1\Fila03\Planta003.
            EDIT_LOTS_MANUALLY_INSTRUCTIONS =
                  "Separe lotes usando barras\n"
                + "e.g. Granja1\\Fila03\\Planta003";
            COLLECTING_MEASUREMENT = "Colectando la medición";
            PROCESSING_MEASUREMENT = "Procesando de medición";
            CALCULATING_RESULTS = "Cálculando los resultados";

            // BUTTON_DETECTED_LINE_1 opens the question with ¿ and LINE_2 closes it with ?, so the
            // two fields read correctly only when shown together.
            WAITING_FOR_VOLTAGE_STABILITY = "Esperando la estabilidad del voltaje";
            RECORDING_REFERENCE_SPECTRA = "Grabando espectros de referencia";
            RECORDING_SPECIMEN_SPECTRA = "Grabando espectros de muestras";
            BUTTON_DETECTED_LINE_1 = "Botón detectado!  ¿Le gustaría";
            BUTTON_DETECTED_LINE_2 = "abortar la medición actual?";
            INTERPOLATING_WAVELENGTHS = "Interpolando longitudes de onda";

            // LOADING_APP and CURRENT_APP are assigned after INITIALIZING here, in a different
            // place from the English pack. This has no effect, since each line sets its own field.
            TESTING_INTERNAL_FLASH = "Prueba de memoria Flash interna";
            INDEXING_DATA = "Indexación de datos";
            VERIFYING_INDEX = "Verificando el índice ";
            TESTING_SPECTROMETER_AND_LAMP = "Comprobando espectrómetro y lámpara...";
            VERIFYING_BATTERY = "Comprobando la batería...";
            INITIALIZING_GPS = "Inicializando GPS...";
            LOADING_SETTINGS = "Cargando configuración...";
            CHECKING_SD_CARD = "Comprobando la tarjeta SD...";
            INITIALIZING = "Inicializando...";
            LOADING_APP = "Cargando el modelo...";
            CURRENT_APP = "Modelo actual";

            // MEASURING is assigned before the PROCESSING_LINE fields here. Each PROCESSING_LINE
            // and MEASURING_LINE trio still reads as one message across three fields.
            INFORMATION = "Información";
            WARNING = "Advertencia";
            ERROR = "Error";
            SAVING = "Guardando...";
            PROCESSING = "Procesando...";
            MEASURING = "Midiendo...";
            PROCESSING_LINE_1 = "Medida completa. Calculando los";
            PROCESSING_LINE_2 = "resultados. Ya puede mover la";
            PROCESSING_LINE_3 = "fruta del equipo.";
            MEASURING_LINE_1 = "No mueva el equipo ni la fruta.";
            MEASURING_LINE_2 = "Para los mejores resultados, escanee";
            MEASURING_LINE_3 = "la parte más ancha de la fruta.";
            // These three entry alphabets match the English ones character for character, with 11,
            // 10 and 38 characters, so entered values use the same characters under either pack.
            DECIMAL_NUMBER_ENTRY_ALPHABET = "0123456789.";
            NUMBER_ENTRY_ALPHABET = "0123456789";
            ENTER_RECORD_PREFIX_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_-0123456789";
            ENABLED = "Habilitado";
            DISABLED = "Apagado";
            YES = "Sí";
            NO = "No";

            // One string shown on two lines, split at the \n that ends the first literal.
            ENTER_RECORD_PREFIX_PROMPT =
                "Introduzca el texto que se usará\n"
              + "como prefijo para las nuevas mediciones.";

            // The # comes before the noun in these labels, the reverse of the English order.
            CHANGE_LOT_NO = "Cambiar # de lote";
            CHANGE_SAMPLE_NO = "Cambiar # de muestra";
            VIEW_SPECTRA = "Ver espectros";
            MEASUREMENT_DETAILS = "Detalles de la medida";
            RENAME_RECORD = "Cambiar el nombre de la medida";
            DELETE_MEASUREMENT = "Borrar medida";
            ADVANCED = "Avanzada";

            SELECT_RECENTLY_USED_LOTS = "Seleccionar lotes recientes";
            SELECT_LOTS_FROM_LIST = "Seleccionar lotes de tarjeta SD";
            EDIT_LOTS_MANUALLY = "Crear un nuevo lote";
            BATTERY_LOW = "Batería baja!";
            SHUTTING_DOWN_GPS = "Apagando el GPS...";
            SHUTTING_DOWN = "Cerrando...";
            SD_CARD_MISSING = "Falta la tarjeta SD o está corrupta.";

            CONFIRM_DELETE_LINE_1 = "Le gustaría permanentemente";
            CONFIRM_DELETE_LINE_2 = "eliminar esta medida?";

            // The key names appear here as izquierda and derecha, capitalized in some hints and
            // lower case in others.
            PRESS_LEFT_TO_ABORT = "Pulse izquierda para anular.";
            PRESS_RIGHT_TO_CONFIRM = "Pulse derecha para confirmar.";

            PRESS_RIGHT_TO_CONTINUE = "Pulse Derecha para continuar.";
            PRESS_RIGHT_TO_ABORT = "Presione Derecha para abortar.";
            PRESS_LEFT_TO_RETRY = "Pulse Izquierda para reintentar.";
            // Each \\ shows as a single backslash, so the hint reads Arriba\abajo, with the
            // backslash standing between up and down.
            SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS = "Arriba\\abajo para seleccionar números.";
            SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS = "Arriba\\abajo para seleccionar caracteres.";
            SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE = "Desplácese a la derecha para continuar.";
            SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT = "Desplácese a la izquierda para abortar.";
            UNSUPPORTED_RECORD_VERSION = "Versión de registro no compatible.";
        }
    }
}
