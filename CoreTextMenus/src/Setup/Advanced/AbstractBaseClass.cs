/*
 * Holds the advanced setup menu's item labels, a three-line confirmation message and a
 * reference-voltage prompt, for a language subclass to fill.
 */
namespace Core.Text.Menus.Setup.Advanced 
{ 
	public abstract class AbstractBaseClass 
	{
		public string SPECTROMETER;
		public string LAMP;
		public string SHUTTER;
		public string AUTO_INTEGRATION_TIME;
		public string TEMPERATURE_SENSORS;
		public string REFERENCE_VOLTAGE;
		public string POWER_SAVINGS;
		public string WATCHDOG;
		public string FACTORY_RESET;
		public string MENU_MODE;
		public string DIAGNOSTICS;
		public string SET_SERIAL_NUMBER;
		public string SAVE_SETTINGS_TO_SD;
		public string LOAD_SETTINGS_FROM_SD;
		public string SET_FACTORY_DEFAULTS;

		/// <summary>
		/// CONFIRM_ADVANCED_SETUP_LINE_1 to _3 form one message, read top to bottom.
		/// </summary>
		public string CONFIRM_ADVANCED_SETUP_LINE_1;
		public string CONFIRM_ADVANCED_SETUP_LINE_2;
		public string CONFIRM_ADVANCED_SETUP_LINE_3;

		public string ENTER_REFERENCE_VOLTAGE;
	} 
}
