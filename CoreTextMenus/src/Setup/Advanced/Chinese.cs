/*
 * Sets the advanced setup text in the constructor: fifteen menu item labels, a warning held in
 * three fields and a reference voltage entry prompt.
 */
namespace Core.Text.Menus.Setup.Advanced
{
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            SPECTROMETER = "光谱仪";
            LAMP = "灯";
            SHUTTER = "百叶窗";
            AUTO_INTEGRATION_TIME = "自动积分时间";
            TEMPERATURE_SENSORS = "温度校正";
            REFERENCE_VOLTAGE = "参考电压";
            POWER_SAVINGS = "节电";
            WATCHDOG = "看家狗";
            FACTORY_RESET = "恢复出厂设置";
            SET_SERIAL_NUMBER = "Set Serial Number";
            MENU_MODE = "Menu Mode";
            DIAGNOSTICS = "Diagnostics";
            LOAD_SETTINGS_FROM_SD = "从SD卡加载设置";
            SAVE_SETTINGS_TO_SD = "Save Settings to SD Card";
            SET_FACTORY_DEFAULTS = "设置出厂默认值";
            // The whole warning sits in LINE_1 and LINE_2 here, and LINE_3 is assigned an empty
            // string.
            CONFIRM_ADVANCED_SETUP_LINE_1 = "警告: 这种先进的设置";
            CONFIRM_ADVANCED_SETUP_LINE_2 = "菜单是为授权用户只";
            CONFIRM_ADVANCED_SETUP_LINE_3 = "";
            // This prompt is a single string with no \n, unlike the two-line English prompt.
            ENTER_REFERENCE_VOLTAGE = "在下面输入被测器件的参考电压";
        }
    }
}
