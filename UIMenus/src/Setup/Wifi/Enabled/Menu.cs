/*
 * Shows a two-row choice whose labels come from the language class picked by OldSettings.Language.
 * On Right, the chosen row is written to Device.Wifi.Enabled and saved, and then Esp32.Enabled is
 * set. After that, control returns to the Wi-Fi setup menu, which rebuilds its rows from that
 * flag. Left goes back without changing anything, and Up and Down only scroll.
 */
using System;
using Microsoft.SPOT;
using UI.Menus.Setup;
using Core.UI;
using Core.Utils;
using Core.Screens;
using Core.Hardware;

using Core;

namespace UI.Menus.Setup.Wifi.Enabled
{
    using static Core.Text.Phrases;
    /// <summary>
    /// Turns the Wi-Fi module on or off and saves the choice.
    /// </summary>
    class Menu : IMenu
    {
        #region declarations
        private Core.Text.Menus.Setup.Wifi.AbstractBaseClass language;
        private string[] mMenuItems;
        #endregion

        #region constructor
        public Menu()
        {
            #region load the specific language class
            if (OldSettings.Language == Language.ENGLISH)
                this.language = new Core.Text.Menus.Setup.Wifi.English();
            else if (OldSettings.Language == Language.PORTUGUESE)
                this.language = new Core.Text.Menus.Setup.Wifi.Portuguese();
            else if (OldSettings.Language == Language.CHINESE)
                this.language = new Core.Text.Menus.Setup.Wifi.Chinese();
            else if (OldSettings.Language == Language.SPANISH)
                this.language = new Core.Text.Menus.Setup.Wifi.Spanish();
            #endregion
            // This row order fixes the mapping that OnKeyDown and DefaultItem rely on: row 1
            // enables the module and row 2 disables it.
            this.mMenuItems = new string[2] { this.language.ENABLED, this.language.DISABLED };
        }
        #endregion

        #region methods
        public int DefaultItem()
        {
            // Preselects the item matching the current state: 1 is enabled, 2 is disabled.
            if (Esp32.Enabled == true)
                return 1;
            else
                return 2;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, System.DateTime aTimestamp)
        {
            // Leaving with Left writes no setting and leaves the module state as it was.
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(new Setup.Wifi.Menu());
                MenuController.Draw();
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Beeper.On(50);
                // The saving message is replaced straight away by the initializing or
                // deinitializing message drawn in the branch below.
                GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);

                // Any row other than 1 falls into the disable branch.
                if (MenuController.CurrentMenuItem == 1)
                {
                    GenericMessage.DrawCentered(this.language.INITIALIZING_WIFI);
                    // The setting is saved before the module is switched, so the choice is kept
                    // even if switching fails.
                    Settings.Write("Device.Wifi.Enabled", true);
                    Settings.Save();
                    Esp32.Enabled = true;

                }
                else
                {
                    GenericMessage.DrawCentered(this.language.DEINITIALIZING_WIFI);
                    Settings.Write("Device.Wifi.Enabled", false);
                    Settings.Save();
                    Esp32.Enabled = false;
                }

                // A new Wi-Fi menu is built only after Esp32.Enabled has changed, so its list
                // includes the Networks row exactly when the module was just enabled.
                MenuController.Setup(new Setup.Wifi.Menu());
                MenuController.Draw();

                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
                return;
            }

        }
        #endregion
    }
}
