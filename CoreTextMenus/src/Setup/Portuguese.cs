/*
 * Sets the setup menu text in the constructor: an empty-archive notice, fourteen menu item labels
 * and a prompt for a new archive folder name.
 */
namespace Core.Text.Menus.Setup
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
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
            PASSCODE = "Código";
            WIRELESSNETWORK = "Wireless Network";
            LOT_AND_SAMPLE_NO = "Lot & Sample #";
            RECORD_PREFIX = "Record Prefix";

            // The two literals are joined with +, and the first ends in \n, so the prompt is one
            // string that shows on two lines.
            ENTER_FOLDER_NAME_PROMPT =
                  "Enter the name to use for this\n"
                + "new archive folder.";
        }
    }
}
