/*
 * Holds the setup menu's labels and prompts as public string fields; a language subclass assigns
 * them in its constructor, and unassigned fields stay null.
 */
namespace Core.Text.Menus.Setup 
{ 
	public abstract class AbstractBaseClass 
	{
		public string NO_RECORDS_TO_ARCHIVE;
		public string ARCHIVE_MEASUREMENTS;
		public string DATE_AND_TIME;
		public string TRAINING_SETS;
		public string GPS_RECEIVER;
		public string KEYPAD_SOUNDS;
		public string NOTIFICATION_SOUNDS;
		public string BACKLIGHT_INTENSITY;
		public string USBMODE;
		public string LANGUAGE;
		public string FACTORY_SETUP;
		public string WIRELESSNETWORK;

		public string PASSCODE;
		public string LOT_AND_SAMPLE_NO;
		public string RECORD_PREFIX;
		public string ENTER_FOLDER_NAME_PROMPT;
	} 
}
