/*
 * Sets the advanced setup text in the constructor: fifteen menu item labels, a warning split
 * across three fields and a two-line reference voltage prompt.
 */
using System.Linq;

namespace Core.Text.Menus.Setup.Advanced
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            SPECTROMETER = "Spectrometer";
            LAMP = "Lamp";
            SHUTTER = "Shutter";
            AUTO_INTEGRATION_TIME = "Auto Integration Time";
            TEMPERATURE_SENSORS = "Temperature Sensors";
            REFERENCE_VOLTAGE = "Reference Voltage";
            POWER_SAVINGS = "Power Savings";
            WATCHDOG = "Watchdog";
            FACTORY_RESET = "Factory Reset";
            SET_SERIAL_NUMBER = "Set Serial Number";
            MENU_MODE = "Menu Mode";
            DIAGNOSTICS = "Diagnostics";
            LOAD_SETTINGS_FROM_SD = "Load Settings from SD Card";
            SAVE_SETTINGS_TO_SD = "Save Settings to SD Card";
            SET_FACTORY_DEFAULTS = "Set Factory Defaults";
            // One sentence split into three consecutive parts, each field continuing the previous
            // one.
            CONFIRM_ADVANCED_SETUP_LINE_1 = "WARNING: This advanced setup";
            CONFIRM_ADVANCED_SETUP_LINE_2 = "menu is intended for authorized";
            CONFIRM_ADVANCED_SETUP_LINE_3 = "users only.";
            // The \n inside the string puts the prompt on two lines.
            ENTER_REFERENCE_VOLTAGE = "Enter the measured device\nreference voltage below.";
        }
    }
}
