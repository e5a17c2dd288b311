/*
 * Top menu for the temperature sensor, whose rows depend on Battery.TemperatureSensorEnabled. When
 * the sensor is enabled there are two rows, a status row and a calibrate row; when it is disabled
 * only a status row is shown. The status row opens TemperatureAdjustment. The calibrate row
 * enables the sensor, zeroes both sensors' calibration coefficients, saves, shows an instruction
 * message for two seconds and calls SDCard.EmergencyShutdown. Left returns to the Advanced menu
 * and keeps the row in the private static CurrentSelectedItem.
 */
using System;
using Core.Hardware;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup.Advanced.TempAdjustment
{
    class Menu : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// Static so that the row survives the new Menu instances created by TemperatureAdjustment
        /// and by Left.
        /// </summary>
        private static int CurrentSelectedItem = 1;
        /// <summary>
        /// Null for a language outside the four checked, and it is read on every MenuItems call.
        /// </summary>
        private Core.Text.Menus.Setup.Advanced.TemperatureSensors.AbstractBaseClass language = null;

        /// <summary>
        /// Starts empty and is replaced on each MenuItems call.
        /// </summary>
        private string[] mMenuItems = new string[] { };
        #endregion

        #region Constructor and Destructor
        public Menu()
        {
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.Advanced.TemperatureSensors.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.Advanced.TemperatureSensors.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.Advanced.TemperatureSensors.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.Advanced.TemperatureSensors.Spanish(); }
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        /// <summary>
        /// The list is rebuilt on every call so it follows Battery.TemperatureSensorEnabled after the
        /// adjustment screen changes it.
        /// </summary>
        public string[] MenuItems()
        {
            // Enabled gives two rows, status then calibrate; disabled gives only the status row,
            // so the calibrate action exists only while the sensor is on.
            if (Core.Hardware.Battery.TemperatureSensorEnabled)
            {
                mMenuItems = new string[2];
                mMenuItems[0] = language.TEMPERATURE_SENSOR_ENABLED;
                mMenuItems[1] = language.CALIBRATE_TEMPERATURE_SENSOR;
            }
            else
            {
                mMenuItems = new string[1];
                mMenuItems[0] = language.TEMPERATURE_SENSOR_DISABLED;
            }
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                CurrentSelectedItem = MenuController.CurrentMenuItem;
                MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                // Row 1 is the status row in both lists and always leads to the enable/disable
                // chooser.
                if (MenuController.CurrentMenuItem - 1 == 0)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    MenuController.Setup(new TemperatureAdjustment());
                    MenuController.Draw();
                }
                else if (MenuController.CurrentMenuItem - 1 == 1)
                {
                    /*
                     *  Now we need enable the temperature sensor and shut down (so our temperature is all wrong and reset all adjustements)
                     */
                    Core.Utils.Settings.Write("Device.TemperatureSensor0.Enabled", true);
                    // Both sensors' coefficients are reset to 0.0, so calibration starts from no
                    // correction.
                    Core.Utils.Settings.Write("Device.TemperatureSensor0.CalibrationCoefficient", 0.0f);
                    Core.Utils.Settings.Write("Device.TemperatureSensor1.CalibrationCoefficient", 0.0f);
                    // Saved before the message and shutdown, so the three writes are stored before
                    // power-off is requested.
                    Core.Utils.Settings.Save();

                    Core.Screens.GenericMessage.DrawMultiline(Core.Text.Phrases.Common.INFORMATION,
                                              language.TEMP_SENSOR_CALIBRATION,
                                              new string[] { language.TEMP_SENSOR_CALIBRATION_LINE_1,
                                                             language.TEMP_SENSOR_CALIBRATION_LINE_2,
                                                             language.TEMP_SENSOR_CALIBRATION_LINE_3},
                                              true);

                    // The pause keeps the three-line message on screen before the shutdown call.
                    System.Threading.Thread.Sleep(2000);

                    // Called last, after the save and the message, with true as its argument.
                    Core.Hardware.SDCard.EmergencyShutdown(true);
                }
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
            }
        }
        #endregion
    }
}
