/*
 * Offers Enabled and Disabled for syncing the system clock from GPS, with the current setting
 * preselected. Right saves the choice to settings. When it is enabled, a numeric prompt opens for
 * the time-zone offset, and UpdateTimeZoneOffset is the callback that checks and saves the entered
 * value. Left and the disabled path return to the GPS receiver menu.
 */
using System;
using Microsoft.SPOT;
using UI.Menus.Setup;
using Core.Utils;
using Core.UI;
using Core.Screens;
using Core.Hardware;

using Core;

namespace UI.Menus.Setup.UpdateTimeFromGPS.Enabled
{
    using static Core.Text.Phrases;
    class Menu : IMenu
    {
        #region declarations
        private Core.Text.Menus.Setup.GPSReceiver.AbstractBaseClass language;
        private string[] mMenuItems;
        #endregion

        #region constructor
        public Menu()
        {
            #region load the specific language class
            if (OldSettings.Language == Language.ENGLISH)
                this.language = new Core.Text.Menus.Setup.GPSReceiver.English();
            else if (OldSettings.Language == Language.PORTUGUESE)
                this.language = new Core.Text.Menus.Setup.GPSReceiver.Portuguese();
            else if (OldSettings.Language == Language.CHINESE)
                this.language = new Core.Text.Menus.Setup.GPSReceiver.Chinese();
            else if (OldSettings.Language == Language.SPANISH)
                this.language = new Core.Text.Menus.Setup.GPSReceiver.Spanish();
            #endregion
            this.mMenuItems = new string[2] { this.language.ENABLED, this.language.DISABLED };
        }
        #endregion

        #region methods
        public int DefaultItem()
        {
            // Item 1 is Enabled and item 2 is Disabled, matching the order in mMenuItems.
            if (GPS.SyncSystemClock)
                return 1;
            else
                return 2;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        /// <summary>
        /// Takes the entered text, and returns true only if it parses as a number from -12 to 14
        /// inclusive, after saving it. For example, "5.5" is saved and "15" returns false, leaving
        /// the setting unchanged.
        /// </summary>
        public static bool UpdateTimeZoneOffset(object value)
        {
            bool returnValue = false;
            double temp = 0;
            string tzOffsetStr = (string)value;

            if (double.TryParse(tzOffsetStr, out temp))
            {
                if (temp >= -12 && temp <= 14)
                {
                    GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);

                    GPS.TimeZoneOffset = (float)temp;
                    // UpdatedTimeRecently is cleared whenever the offset changes, as it also is
                    // when the sync setting changes.
                    GPS.UpdatedTimeRecently = false;

                    Settings.Write("Device.GPS.TimeZoneOffset", GPS.TimeZoneOffset);
                    Settings.Save();
                    returnValue = true;

                }
            }

            return returnValue;
        }
        
        public void OnKeyDown(int aKeyCode, System.DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(new GPSReceiver.Menu());
                MenuController.Draw();
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Beeper.On(50);

                // The choice comes from the one-based position: 1 means Enabled, anything else
                // Disabled. The setting is saved before any prompt, so a cancelled prompt still
                // keeps it.
                GPS.SyncSystemClock = (MenuController.CurrentMenuItem == 1);
                GPS.UpdatedTimeRecently = false;

                Settings.Write("Device.GPS.SyncSystemClock", GPS.SyncSystemClock);
                Settings.Save();

                if (GPS.SyncSystemClock)
                {
                    Core.Screens.TextPromptValue tv = new Core.Screens.TextPromptValue(new Core.Screens.TextPromptValue.ValueChanged(UpdateTimeZoneOffset));
                    tv.Type = TextPromptValueType.String;
                    // The input allows digits, minus and dot only. It starts from the stored
                    // offset, read with the same -12 to 14 range and shown to one decimal, for
                    // example "5.5". It is given the GPS receiver menu and a fresh instance of
                    // this menu as the menus it can return to.
                    GenericTextInput inputScreen = new GenericTextInput("0123456789-.".ToCharArray(), @"Enter Timezone Offset", ((double)Settings.Read("Device.GPS.TimeZoneOffset", GPS.TimeZoneOffset, -12, 14)).Format(1).ToCharArray(), tv, new GPSReceiver.Menu(), new Menu());
                    MenuController.Setup(inputScreen);

                    inputScreen.Draw(Core.Screens.GenericDataInput.TextPromptDataType.Numeric);
                }
                else
                {
                    GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);
                    MenuController.Setup(new GPSReceiver.Menu());
                    MenuController.Draw();
                }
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
