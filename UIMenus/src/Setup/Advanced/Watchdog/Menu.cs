/*
 * Enabled/Disabled chooser for the stored flag "Device.Watchdog.Enabled". DefaultItem reads the
 * flag so the current state is highlighted. Right writes the chosen state, saves, shows a reset
 * warning, flushes the SD card and calls PowerState.RebootDevice. Left returns to the Advanced
 * menu without writing anything.
 */
using System;
using System.Threading;
using Core.Hardware;
using Core.Screens;
using Core.Text.Menus.Setup.GPSReceiver;
using Core.UI;
using Core.Utils;
using Microsoft.SPOT.Hardware;

namespace UI.Menus.Setup.Advanced.Watchdog
{
    using static Core.Text.Phrases;
    class Menu : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// Null for a language outside the four checked, and used for the warning text on Right.
        /// </summary>
        private Core.Text.Menus.Setup.Advanced.Watchdog.AbstractBaseClass language = null;

        /// <summary>
        /// Row 1 means enabled and row 2 disabled, matching DefaultItem's return values and the ==
        /// 1 test in OnKeyDown.
        /// </summary>
        private string[] mMenuItems = new string[] { Common.ENABLED, Common.DISABLED };
        #endregion

        #region Constructor and Destructor
        public Menu()
        {
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.Advanced.Watchdog.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.Advanced.Watchdog.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.Advanced.Watchdog.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.Advanced.Watchdog.Spanish(); }
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            // false is passed as the default, so a missing key highlights Disabled (row 2).
            if (Core.Utils.Settings.Read("Device.Watchdog.Enabled", false))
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
                MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Beeper.On(50);
                GenericMessage.DrawCentered(Common.SAVING);

                // Row 1 stores true and row 2 stores false.
                Core.Utils.Settings.Write("Device.Watchdog.Enabled", (MenuController.CurrentMenuItem == 1));
                Core.Utils.Settings.Save();

                GenericMessage.DrawMultiline(Common.INFORMATION,
                                             language.RESET_WARNING_TITLE,
                                             new string[] { language.RESET_WARNING_LINE_1, language.RESET_WARNING_LINE_2 },
                                             true);
                
                //IMPORTANT: Not using SDCard.EmergencyShutdown here..
                SDCard.Flush();
                // By this point the setting is saved and the SD card flushed.
                PowerState.RebootDevice(true);

                // If the reboot call returns, this menu is redrawn with the same instance after
                // one second.
                Thread.Sleep(1000);
                MenuController.Setup(this);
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
