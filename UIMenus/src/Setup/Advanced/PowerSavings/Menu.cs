/*
 * Lets the user turn device power savings on or off, with item 1 meaning enabled and item 2
 * disabled, and DefaultItem returning whichever matches the current device flag. Right applies the
 * highlighted choice to the device, persists it, shows a reset warning and sets up this same menu
 * again; Left returns to the advanced setup menu.
 */
using System;
using Core.UI;
using Core.Hardware;
using Core.Screens;
using Core.Utils;
using Microsoft.SPOT;
using Core.Text.Menus.Setup.Advanced.PowerSavings;

namespace UI.Menus.Setup.Advanced.PowerSavings
{
    class Menu : IMenu
    {
        AbstractBaseClass language;
        /// <summary>
        /// Order matters: index 0 is Enabled, matching the check for item 1 when Right is pressed.
        /// </summary>
        private string[] mMenuItems 
            = new string[] { Core.Text.Phrases.Common.ENABLED, Core.Text.Phrases.Common.DISABLED };

        public Menu()
        {
            // The phrase set is used only for the reset warning text shown after saving.
            if (OldSettings.Language == Core.Text.Phrases.Language.ENGLISH)
            {
                language = new English();
            }
            else if (OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE)
            {
                language = new Portuguese();
            }
            else if (OldSettings.Language == Core.Text.Phrases.Language.CHINESE)
            {
                language = new Chinese();
            }
            else if (OldSettings.Language == Core.Text.Phrases.Language.SPANISH)
            {
                language = new Spanish();
            }
        }

        public int DefaultItem()
        {
            if (Core.Hardware.Device.PowerSavingsEnabled)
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
                MenuController.Setup(new Menus.Setup.Advanced.Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Beeper.On(50);
                GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);
                // Item 1 maps to true and any other item to false.
                Core.Hardware.Device.PowerSavingsEnabled = (MenuController.CurrentMenuItem == 1);
                Core.Utils.Settings.Write("Device.PowerSavings.Enabled", Core.Hardware.Device.PowerSavingsEnabled);
                Core.Utils.Settings.Save();
                 // The warning is shown only after the new value has been saved.
                 GenericMessage.DrawMultiline(Core.Text.Phrases.Common.INFORMATION,
                                                language.RESET_WARNING_TITLE,
                                                new string[] { language.RESET_WARNING_LINE_1,
                                                        language.RESET_WARNING_LINE_2},
                                                true);
                 // This instance is set up again, so after the warning the user stays in this menu
                 // instead of returning to the advanced menu.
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
    }
}
