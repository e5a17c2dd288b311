/*
 * Shows an enabled/disabled choice for the GPS receiver, with the cursor starting on the row that
 * matches GPS.Enabled. On Right, the choice is written to GPS.Enabled and saved under
 * "Device.GPS.Enabled", and the receiver is started or stopped only when the state actually
 * changes. Right then returns to the GPS receiver submenu, and Left returns there with nothing
 * changed.
 */
using System;
using Core;
using Core.Hardware;
using Core.Screens;
using Core.Text.Menus.Setup.GPSReceiver;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup.GPSReceiver.Enabled
{
    using static Core.Text.Phrases;
    /// <summary>
    /// GPS receiver on/off screen; item 1 enables it and item 2 disables it.
    /// </summary>
    class Menu : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// Chosen in the constructor from OldSettings.Language, and used both for the row texts and
        /// for the turning-on and turning-off messages.
        /// </summary>
        private AbstractBaseClass language =  null;

        private string[] mMenuItems;
        #endregion

        #region Constructor and Destructor
        public Menu()
        {
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.GPSReceiver.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.GPSReceiver.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.GPSReceiver.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.GPSReceiver.Spanish(); }

            // The order must match DefaultItem and the Right handler: row 1 means enabled and row
            // 2 means disabled.
            this.mMenuItems = new string[] { language.ENABLED, language.DISABLED };
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            if (Core.Hardware.GPS.Enabled)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                // A new parent menu is created, so its MenuItems reads GPS.Enabled again when it
                // builds its list.
                MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Beeper.On(50);

                GenericMessage.DrawCentered(Common.SAVING);

                // The previous state keeps the receiver from being started or stopped twice when
                // the choice does not change it.
                bool wasEnabled = Core.Hardware.GPS.Enabled;
                // Row 1 gives true and any other row gives false. For example, picking row 2 while
                // enabled leaves wasEnabled true and Enabled false, so the TurnOff branch runs.
                Core.Hardware.GPS.Enabled = (MenuController.CurrentMenuItem == 1);

                // The setting is saved before the hardware changes state.
                Core.Utils.Settings.Write("Device.GPS.Enabled", Core.Hardware.GPS.Enabled);
                Core.Utils.Settings.Save();

                if (Core.Hardware.GPS.Enabled)
                {
                    // This message appears even when the receiver was already on, though no
                    // hardware call follows in that case.
                    GenericMessage.DrawCentered(language.TURNING_ON_GPS);
                    if (!wasEnabled)
                    {
                        // Init runs before TurnOnSequence, and only on an off-to-on change.
                        Core.Hardware.GPS.Init();
                        Core.Hardware.GPS.TurnOnSequence();
                    }
                }
                else
                {
                    GenericMessage.DrawCentered(language.TURNING_OFF_GPS);
                    if (wasEnabled)
                    {
                        Core.Hardware.GPS.TurnOff();
                        // Esp32 is also deinitialised on board version 5 or later, or on devices
                        // that are not F750.
                        if (Core.Environment.BoardVersion >= 5 || !Core.Environment.IsF750) new Core.Hardware.Esp32().Deinit();
                    }
                }

                // The parent list is rebuilt from the new state: three rows when enabled, one when
                // disabled.
                MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Menu());
                MenuController.Draw();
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
