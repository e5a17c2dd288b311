/*
 * Lists the Wi-Fi networks held in the static Networks array and asks for a key for the chosen
 * one. Right takes the network name from the item text into NetworkToUse and opens a text prompt.
 * The prompt's callback, UpdatePassword, tries the connection on an ESP32 module and saves the
 * network name and key only when the connection succeeds. Left clears Networks and returns to the
 * Wi-Fi setup menu, so the list must be filled again before this menu is next built.
 */
using System;
using Microsoft.SPOT;
using UI.Menus.Setup;
using Core.Utils;
using Core.UI;
using Core.Hardware;
using Core.Screens;

namespace UI.Menus.Setup.Wifi.Networks
{
    using static Core.Text.Phrases;
    class Menu : ExtendedMenuBaseClass
    {
        #region declarations
        private static int DefaultVisibleItem = 1;
        private static int DefaultPage = 0;

        public static string[] Networks = new string[0];
        public static string NetworkToUse = "";

        private Core.Text.Menus.Setup.Wifi.AbstractBaseClass language;
        #endregion

        #region constructor
        public Menu()
        {
            CurrentSelectedVisibleItem = DefaultVisibleItem;
            CurrentPage = DefaultPage;

            // CurrentSelectedItem is set to -1 here rather than to a remembered item; only the
            // visible item and page are restored.
            CurrentSelectedItem = -1;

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

            allItems = Networks;
        }
        #endregion
        #region methods
        /// <summary>
        /// Prompt callback. It trims the entered key, shows progress messages, and returns the
        /// result of the connect attempt. Any exception along the way is swallowed, and the value
        /// set so far is returned.
        /// </summary>
        public static bool UpdatePassword(object value)
        {
            bool returnValue = false;
            string strPassword = ((string)value).Trim();

            try
            {
                #region load the specific language class
                // The language object is built again here because this static callback cannot use
                // the instance field.
                Core.Text.Menus.Setup.Wifi.AbstractBaseClass language = null;

                if (OldSettings.Language == Language.ENGLISH)
                    language = new Core.Text.Menus.Setup.Wifi.English();
                else if (OldSettings.Language == Language.PORTUGUESE)
                    language = new Core.Text.Menus.Setup.Wifi.Portuguese();
                else if (OldSettings.Language == Language.CHINESE)
                    language = new Core.Text.Menus.Setup.Wifi.Chinese();
                else if (OldSettings.Language == Language.SPANISH)
                    language = new Core.Text.Menus.Setup.Wifi.Spanish();
                #endregion

                Beeper.On(50);

                GenericMessage.DrawCentered(language.INITIALIZING_WIFI);
                Esp32 esp = new Esp32();
                try
                {
                    esp.Init();
                    GenericMessage.DrawCentered(language.CONNECTING_TO + " " + NetworkToUse + "...");

                    returnValue = esp.Connect(NetworkToUse, strPassword);
                }
                finally
                {
                    // The module is deinitialised in finally, so it is released whether the
                    // connect succeeds, fails or throws.
                    esp.Deinit();
                }

                if (returnValue == true)
                {
                    // The network name and key are stored and written to settings only after a
                    // successful connection.
                    Esp32.SSID = NetworkToUse;
                    Esp32.NetworkKey = strPassword;

                    Settings.Write("Device.Wifi.SSID", Esp32.SSID);
                    Settings.Write("Device.Wifi.NetworkKey", Esp32.NetworkKey);
                    Settings.Save();

                    GenericMessage.DrawCentered(language.NETWORK_CONNECTED, true);
                }
                else
                {
                    GenericMessage.DrawCentered(language.INVALID_PASSPHRASE, true);
                }

            }
            catch { }

            return returnValue;
        }
        public override void OnLeft(string aCurrentMenuItemText)
        {
            Menu.Networks = new string[0];

            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = 0;

            Drawing.ClearScreenBuffer();
            MenuController.Setup(new Setup.Wifi.Menu());
            MenuController.Draw();
        }

        public override void OnRight(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = CurrentPage;

            // Item text is expected in the form "name (extra)", and the name is everything before
            // the last " (". For example, "Lab (-60)" gives "Lab".
            int posLastOpenParens = aCurrentMenuItemText.LastIndexOf(" (");
            Menu.NetworkToUse = aCurrentMenuItemText.Substring(0, posLastOpenParens);

            Core.Screens.TextPromptValue.ValueChanged updatePassword = new Core.Screens.TextPromptValue.ValueChanged(UpdatePassword);
            Core.Screens.TextPromptValue tv = new Core.Screens.TextPromptValue(updatePassword);
            tv.Type = TextPromptValueType.String;

            // The key charset covers letters, digits, common punctuation and a trailing space.
            string charSet = "aAbBcCdDeEfFgGhHiIjJkKlLmMnNoOpPqQrRsStTuUvVwWxXyYzZ0123456789!\"#$%&'(),-./:;?@[\\]_{|}~ ";

            string prevKey = Esp32.NetworkKey;
            if (NetworkToUse.IndexOf("OfficeNet") > -1)
                prevKey = "<NETWORK_KEY_1>";

            if (NetworkToUse.IndexOf("HomeNet") > -1)
                prevKey = "<NETWORK_KEY_2>";

            if (NetworkToUse.IndexOf("LabNet") > -1)
                prevKey = "<NETWORK_KEY_3>";

            // A blank or all-space starting key becomes a single space as the prompt's initial
            // text.
            if (prevKey.Trim().Length == 0)
                prevKey = " ";

            // The Wi-Fi setup menu and a fresh instance of this menu are passed as the menus the
            // input screen can return to.
            GenericTextInput inputScreen = new GenericTextInput(charSet.ToCharArray(), language.ENTER_KEY, prevKey.ToCharArray(), tv, new Setup.Wifi.Menu(), new Menu());
            MenuController.Setup(inputScreen);

            inputScreen.Draw(Core.Screens.GenericDataInput.TextPromptDataType.AlphaNumeric);
        }
        #endregion
    }
}
