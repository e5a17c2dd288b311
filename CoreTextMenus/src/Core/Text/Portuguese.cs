/*
 * Fills one set of on-screen text by assigning fixed strings, in a parameterless constructor, to
 * members this class inherits from AbstractBaseClass. There is no logic: nothing is read, computed
 * or checked. Messages too long for one screen line are split into numbered _LINE_ members, while
 * a few prompts carry their own \n breaks. Some members are ordered character sets for value entry
 * rather than prose.
 */
namespace Core.Text {
    public class Portuguese: AbstractBaseClass {
        public Portuguese() {
            // None of these members is declared here, so each value exists only after this
            // constructor has run.
            FRUITMAPS_UPLOADING = "Upload...";
            FRUITMAPS_PROCESSING_MEASUREMENT = "Enviando a medida";
            FRUITMAPS_ERROR_UPLOADING = "UPLOAD DE ERROS";
            FRUITMAPS_ERROR_UPLOADING_DEVICE_UNKNOWN = "Dispositivo desconhecido";
            FRUITMAPS_ERROR_UPLOADING_LINE_1 = "Este dispositivo não foi registado em FruitMaps.com ";
            FRUITMAPS_ERROR_UPLOADING_LINE_2 = "prossiga para a sua conta no FruitMaps.com e adicione";
            FRUITMAPS_ERROR_UPLOADING_LINE_3 = "este instrumento como um dispositivo e tente novamente.";
            FRUITMAPS_UPLOAD_TO = "Upload para FruitMaps.com";
            FRUITMAPS_UPLOADED = "Carregado";
            DM = "MS";
            EST_INTERNAL_TEMP = "Temperatura interna do est.";
            MEASURE_OTHER_LOCATION = "Meça outra localização ou fruta!";
            HIGH_CONFIDENCE = "Alta confiança";
            LOW_CONFIDENCE = "Baixa confiança";
            READING_GPS = "Leitura GPS";
            UNKNOWN = "Desconocido";
            // Each splash message is a prefix and a suffix rather than one string. Both prefixes
            // hold the same word, and neither suffix starts with a space.
            SPLASH_BUTTON_1_PREFIX = "Pulse";
            SPLASH_BUTTON_1_SUFFIX = "para gravar uma medição";
            SPLASH_BUTTON_2_PREFIX = "Pulse";
            SPLASH_BUTTON_2_SUFFIX = "para ver o menu principal";
            READY = "Pronto";
            LOCK = "Bloqueio";
            COLLECTING_MEASUREMENT = "Coletando a medida";
            PROCESSING_MEASUREMENT = "Processamento de medição";
            CALCULATING_RESULTS = "Calculando resultados";
            WAITING_FOR_VOLTAGE_STABILITY = "Waiting for voltage stability";
            RECORDING_REFERENCE_SPECTRA = "Recording reference spectra";
            RECORDING_SPECIMEN_SPECTRA = "Recording specimen spectra";
            BUTTON_DETECTED_LINE_1 = "Button detected!  Would you like to";
            BUTTON_DETECTED_LINE_2 = "abort the current measurement?";
            INTERPOLATING_WAVELENGTHS = "Interpolating wavelengths";
            TESTING_INTERNAL_FLASH = "Testing internal flash memory";
            INDEXING_DATA = "Indexação de dados";
            VERIFYING_INDEX = "Verificando o índice";
            TESTING_SPECTROMETER_AND_LAMP = "Espectrómetro de teste ...";
            VERIFYING_BATTERY = "Verificando a bateria...";
            INITIALIZING_GPS = "Inicializando o GPS...";
            LOADING_SETTINGS = "Configurações de carregamento...";
            CHECKING_SD_CARD = "Verific o cartão do SD...";
            INITIALIZING = "Inicializar...";
            LOADING_APP = "Carregando o modelo...";
            CURRENT_APP = "Current Model";
            INFORMATION = "Informações";
            WARNING = "Aviso";
            ERROR = "Erro";
            SAVING = "Salvar...";
            PROCESSING = "Cálculo...";
            MEASURING = "Medição...";
            // PROCESSING_LINE_3 is still assigned, so the set has three lines like the
            // MEASURING_LINE_ set.
            PROCESSING_LINE_1 = "Medição completa.  Calculando";
            PROCESSING_LINE_2 = "resultados.  Você pode mover o fruto.";
            PROCESSING_LINE_3 = "";
            MEASURING_LINE_1 = "Não mova o instrumento ou a fruta.";
            MEASURING_LINE_2 = "Para melhor desempenho digitalizar";
            MEASURING_LINE_3 = "a parte mais larga da fruta.";
            // The decimal set is the digit set plus a trailing '.', which gives 11 characters
            // against 10.
            DECIMAL_NUMBER_ENTRY_ALPHABET = "0123456789.";
            NUMBER_ENTRY_ALPHABET = "0123456789";
            // 38 characters: 26 uppercase letters, then '_' and '-', then the 10 digits. There are
            // no lowercase letters or spaces.
            ENTER_RECORD_PREFIX_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_-0123456789";
            ENABLED = "Habilitado";
            DISABLED = "Desativado";
            YES = "Sim";
            NO = "Não";
            OF = "de";
            LOT = "Lote";
            RECORDS = "Registros";
            AVG_DM_PERC = "Avg SM %";
            STDEV = "SD σ";
            ENTER_RECORD_PREFIX_PROMPT = "Enter the text to use as a prefix\nfor new measurements.";
            CHANGE_LOT_NO = "Change Lot #";
            CHANGE_SAMPLE_NO = "Change Sample #";
            VIEW_SPECTRA = "View Spectra";
            MEASUREMENT_DETAILS = "Measurement Details";
            RENAME_RECORD = "Rename Measurement";
            DELETE_MEASUREMENT = "Excluir medição";
            ADVANCED = "Avançado";
            // In this regular literal \n is a line break and each \\ yields one backslash, so the
            // example shows as Farm1\Plot05\Row03\Plant003.
            EDIT_LOTS_MANUALLY_INSTRUCTIONS = "Lotes separados usando barras, e.g.\nFarm1\\Plot05\\Row03\\Plant003";
            SELECT_RECENTLY_USED_LOTS = "Selecione lotes recentemente";
            SELECT_LOTS_FROM_LIST = "Selecionar lotes da lista";
            EDIT_LOTS_MANUALLY = "Insira o lote manualmente";
            BATTERY_LOW = "Bateria fraca!";
            SHUTTING_DOWN_GPS = "Desligando o GPS...";
            SHUTTING_DOWN = "Desligar...";
            SD_CARD_MISSING = "O cartão SD está corrompido.";
            CONFIRM_DELETE_LINE_1 = "Você gostaria de permanentemente";
            CONFIRM_DELETE_LINE_2 = "eliminar esta medida?";
            // These hints pair a side with an action: left with abort or retry, right with
            // confirm, continue or abort.
            PRESS_LEFT_TO_ABORT = "Esquerda para abortar.";
            PRESS_RIGHT_TO_CONFIRM = "Direito de confirmar.";
            PRESS_RIGHT_TO_CONTINUE = "Direito de continuar.";
            PRESS_RIGHT_TO_ABORT = "Direito de abortar.";
            PRESS_LEFT_TO_RETRY = "Esquerda para repetir.";
            SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS = "Para cima e para baixo para números.";
            SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS = "Para cima e para baixo para caracteres.";
            SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE = "Direito após o valor para continuar.";
            SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT = "Esquerda após o valor para abortar.";
            UNSUPPORTED_RECORD_VERSION = "Unsupported record version.";
        }
    }
}
