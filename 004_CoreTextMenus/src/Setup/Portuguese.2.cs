namespace Core.Text.Menus.Setup {
    /// <summary>
    /// Portuguese setup-menu strings. Every field set in the English class is also set here, so
    /// neither language falls back on a base-class value.
    /// </summary>
    public class Portuguese: AbstractBaseClass {
        public Portuguese() {
            NO_RECORDS_TO_ARCHIVE = "No records to archive.";
            ARCHIVE_MEASUREMENTS = "Archive Measurements";
            DATE_AND_TIME = "Date and time";
            TRAINING_SETS = "Training Sets";
            GPS_RECEIVER = "GPS Receiver";
            KEYPAD_SOUNDS = "Keypad Sounds";
            NOTIFICATION_SOUNDS = "Notification Sounds";
            BACKLIGHT_INTENSITY = "Backlight Intensity";
            USBMODE = "USB Mode";
            LANGUAGE = "Language";
            FACTORY_SETUP = "Factory Setup";
            WIRELESSNETWORK = "Wireless Network";
            PASSCODE = "Código";
            LOT_AND_SAMPLE_NO = "Lot & Sample #";
            RECORD_PREFIX = "Record Prefix";
            // The \n splits the prompt into two display lines, matching the English layout.
            ENTER_FOLDER_NAME_PROMPT = "Enter the name to use for this\nnew archive folder.";
        }
    }
}
