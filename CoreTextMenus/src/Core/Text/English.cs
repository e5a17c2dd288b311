/*
 * Builds the English phrase pack, and Phrases.Set stores a new instance of this class in
 * Phrases.Common for both ENGLISH and HEBREW. The constructor assigns one display string to each
 * field it names. Some messages are one sentence split across numbered _LINE_ fields, while others
 * are a single string broken by an embedded \n. The alphabet fields hold the characters an entry
 * can use rather than prose. The blank lines only group related fields, since every assignment
 * writes its own field independently.
 */
using System.Linq;

namespace Core.Text
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            // Upload status and error text. DEVICE_UNKNOWN is a short label of its own, while
            // ERROR_UPLOADING_LINE_1 to _3 read as one message split into three consecutive parts.
            FRUITMAPS_UPLOADING = "Uploading...";
            FRUITMAPS_PROCESSING_MEASUREMENT = "Processing measurement";
            FRUITMAPS_ERROR_UPLOADING = "ERROR UPLOADING";
            FRUITMAPS_ERROR_UPLOADING_DEVICE_UNKNOWN = "Device Unknown";
            FRUITMAPS_ERROR_UPLOADING_LINE_1 = "This device has not been registered on OrchardHub.example";
            FRUITMAPS_ERROR_UPLOADING_LINE_2 = "Proceed to your account on OrchardHub.example and add this";
            FRUITMAPS_ERROR_UPLOADING_LINE_3 = "instrument as a device then try again.";
            FRUITMAPS_UPLOAD_TO = "Upload to OrchardHub.example";
            FRUITMAPS_UPLOADED = "Uploaded";

            DM = "DM";
            EST_INTERNAL_TEMP = "Est. Internal Temperature";
            MEASURE_OTHER_LOCATION = "Measure another location or fruit!";
            HIGH_CONFIDENCE = "High Confidence";
            LOW_CONFIDENCE = "Low Confidence";
            READING_GPS = "Reading GPS";
            UNKNOWN = "Unknown";
            // Each splash message is stored as a prefix and a suffix, neither with a leading or
            // trailing space, and both prefixes are the same word.
            SPLASH_BUTTON_1_PREFIX = "Press";
            SPLASH_BUTTON_1_SUFFIX = "to record a measurement";
            SPLASH_BUTTON_2_PREFIX = "Press";
            SPLASH_BUTTON_2_SUFFIX = "to view the main menu";
            READY = "Ready";
            OF = "of";
            LOT = "Lot";
            LOCK = "Lock";
            RECORDS = "Records";
            AVG_DM_PERC = "Avg DM %";
            // STDEV mixes ASCII letters with the Greek letter σ, so it is not plain ASCII.
            STDEV = "SD σ";
            // In C# source each \\ is a single backslash, so this shows as two lines, the second
            // being Farm1\Plot05\Row03\Plant003, with the backslash separating the lot levels.
            EDIT_LOTS_MANUALLY_INSTRUCTIONS =
                  "Seperate lots using backslashes, e.g.\n"
                + "Farm1\\Plot05\\Row03\\Plant003";
            COLLECTING_MEASUREMENT = "Collecting Measurement";
            PROCESSING_MEASUREMENT = "Processing Measurement";
            CALCULATING_RESULTS = "Calculating Results";

            // Finer measurement progress steps. BUTTON_DETECTED_LINE_1 and _2 together form one
            // question, which ends only in the second field.
            WAITING_FOR_VOLTAGE_STABILITY = "Waiting for voltage stability";
            RECORDING_REFERENCE_SPECTRA = "Recording reference spectra";
            RECORDING_SPECIMEN_SPECTRA = "Recording specimen spectra";
            BUTTON_DETECTED_LINE_1 = "Button detected!  Would you like to";
            BUTTON_DETECTED_LINE_2 = "abort the current measurement?";
            INTERPOLATING_WAVELENGTHS = "Interpolating wavelengths";

            // Start-up and check messages. Most end in an ellipsis that is part of the string
            // itself.
            TESTING_INTERNAL_FLASH = "Testing internal flash memory";
            INDEXING_DATA = "Indexing data";
            VERIFYING_INDEX = "Verifying index";
            TESTING_SPECTROMETER_AND_LAMP = "Testing Spectrometer and Lamp...";
            VERIFYING_BATTERY = "Verifying Battery...";
            INITIALIZING_GPS = "Initializing GPS...";
            LOADING_SETTINGS = "Loading settings...";
            LOADING_APP = "Loading app...";
            CHECKING_SD_CARD = "Checking SD Card...";
            INITIALIZING = "Initializing...";
            CURRENT_APP = "Current App";

            // Dialog titles in capitals come first, then the saving, processing and measuring
            // notices. PROCESSING_LINE_1 to _3 and MEASURING_LINE_1 to _3 each read as one message
            // across three fields.
            INFORMATION = "INFORMATION";
            WARNING = "WARNING";
            ERROR = "ERROR";
            SAVING = "Saving...";
            PROCESSING = "Processing...";
            PROCESSING_LINE_1 = "Measurement complete.  Calculating";
            PROCESSING_LINE_2 = "results.  You may remove the fruit";
            PROCESSING_LINE_3 = "from the instrument.";
            MEASURING = "Measuring...";
            MEASURING_LINE_1 = "Do not move the instrument or fruit.";
            MEASURING_LINE_2 = "For best performance scan the widest";
            MEASURING_LINE_3 = "part of the fruit.";
            // The decimal set is the 10 digits plus '.', 11 characters in all, and the number set
            // is the 10 digits alone. Neither set has a minus sign.
            DECIMAL_NUMBER_ENTRY_ALPHABET = "0123456789.";
            NUMBER_ENTRY_ALPHABET = "0123456789";
            // Holds 38 characters: 26 capitals, underscore, hyphen and 10 digits. Lowercase
            // letters and spaces are not in the set.
            ENTER_RECORD_PREFIX_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_-0123456789";
            ENABLED = "Enabled";
            DISABLED = "Disabled";
            YES = "Yes";
            NO = "No";

            // The two literals are joined with +, and the first ends in \n, so the prompt is one
            // string that shows on two lines.
            ENTER_RECORD_PREFIX_PROMPT =
                "Enter the text to use as a prefix\n"
              + "for new measurements.";

            // Labels for actions such as changing the lot or sample number, viewing spectra,
            // renaming and deleting. The three lot selection choices follow.
            CHANGE_LOT_NO = "Change Lot #";
            CHANGE_SAMPLE_NO = "Change Sample #";
            VIEW_SPECTRA = "View Spectra";
            MEASUREMENT_DETAILS = "Measurement Details";
            RENAME_RECORD = "Rename Measurement";
            DELETE_MEASUREMENT = "Delete Measurement";
            ADVANCED = "Advanced";

            SELECT_RECENTLY_USED_LOTS = "Select recently used lots";
            SELECT_LOTS_FROM_LIST = "Select lots from list";
            EDIT_LOTS_MANUALLY = "Enter lot manually";
            BATTERY_LOW = "Battery Low!";
            SHUTTING_DOWN_GPS = "Shutting down GPS...";
            SHUTTING_DOWN = "Shutting down...";
            SD_CARD_MISSING = "The SD card is missing or corrupt.";

            // The delete confirmation is one question split over two fields. The key hints after
            // it name the Left and Right keys.
            CONFIRM_DELETE_LINE_1 = "You would like to permanently";
            CONFIRM_DELETE_LINE_2 = "delete this measurement?";

            PRESS_LEFT_TO_ABORT = "Press Left to abort.";
            PRESS_RIGHT_TO_CONFIRM = "Press Right to confirm.";

            // Right is paired with continue and abort, Left with retry. The scroll hints describe
            // up and down for choosing characters and right or left past the value to finish or
            // abort.
            PRESS_RIGHT_TO_CONTINUE = "Press Right to continue.";
            PRESS_RIGHT_TO_ABORT = "Press Right to abort.";
            PRESS_LEFT_TO_RETRY = "Press Left to retry.";
            SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS = "Scroll up and down to select numbers.";
            SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS = "Scroll up and down to select characters.";
            SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE = "Scroll right past the value entered to continue.";
            SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT = "Scroll left past the value entered to abort.";
            UNSUPPORTED_RECORD_VERSION = "Unsupported record version.";
        }
    }
}
