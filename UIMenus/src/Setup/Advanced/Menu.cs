/*
 * Builds and handles the advanced setup menu: a paged list of localized entries whose length
 * depends on whether a settings file exists on the SD card, and a right-key dispatcher that opens
 * submenus, confirmation screens or text prompts. The static DefaultVisibleItem and DefaultPage
 * carry the highlighted position across instances: OnLeft and OnRight store them before leaving,
 * and the constructor restores them. The text prompts are given the static callbacks
 * UpdateSerialNumber and UpdateReferenceVoltage, which apply the entered value to the device and
 * persist it with Settings.Write followed by Settings.Save. Exporting writes every settings key
 * and value to the card and then rebuilds the list so the load entry appears.
 */
using System;
using Core.UI;
using Core.Hardware;
using Core.Screens;
using Core.Utils;
using Microsoft.SPOT;
using Core.Text.Menus.Setup.Advanced;
using System.IO;

namespace UI.Menus.Setup.Advanced
{
    using static Core.Text.Phrases;
    class Menu : ExtendedMenuBaseClass
    {
        /// <summary>
        /// 1-based row within the current page that is highlighted when this menu is next
        /// constructed; it is static, so every new instance starts from the last stored value.
        /// </summary>
        public static int DefaultVisibleItem = 1;

        /// <summary>
        /// Zero-based page restored on the next construction; with eight rows per page, page 1 row
        /// 2 is absolute item 10.
        /// </summary>
        public static int DefaultPage = 0;

        /// <summary>
        /// Phrase set chosen by the configured language; the labels in allItems and the text
        /// comparisons in OnRight both come from it.
        /// </summary>
        AbstractBaseClass language;

        public Menu()
        {
            CurrentSelectedVisibleItem = DefaultVisibleItem;
            CurrentPage = DefaultPage;
            // Absolute 1-based index at eight rows per page, so page 0 row 3 gives 3 and page 1
            // row 1 gives 9.
            CurrentSelectedItem = (DefaultPage * 8) + DefaultVisibleItem;
            SetMenuItems();
            // The list shrinks by one when the settings file is removed, so a remembered position
            // past the end falls back to the first item.
            if ((CurrentPage * 8) + CurrentSelectedVisibleItem > allItems.Length)
            {
                CurrentSelectedVisibleItem = 1;
                CurrentSelectedItem = 1;
            }
        }

        /// <summary>
        /// Rebuilds allItems from the active phrase set and the card's contents; it runs at
        /// construction and again after an export, because the export creates the file that adds
        /// the load entry.
        /// </summary>
        private void SetMenuItems()
        {
            hasSetVisibleItems = false;
            if (OldSettings.Language == Language.ENGLISH)
            {
                language = new English();
            }
            else if (OldSettings.Language == Language.PORTUGUESE)
            {
                language = new Portuguese();
            }
            else if (OldSettings.Language == Language.CHINESE)
            {
                language = new Chinese();
            }
            else if (OldSettings.Language == Language.SPANISH)
            {
                language = new Spanish();
            }
            // Any exception while probing the card counts as no settings file, so the list is
            // still built, just without the load entry.
            bool hasSettingsFile = false;
            try
            {
                string settingsFilename = "\\SD\\F75XSettings.txt";
                if (File.Exists(settingsFilename))
                {
                    hasSettingsFile = true;
                }
            }
            catch
            {
                hasSettingsFile = false;
            }
            // Ten entries with a settings file and nine without; the load entry sits at index 8,
            // which pushes the factory-defaults entry from index 8 to index 9.
            if (hasSettingsFile)
            {
                allItems = new string[10];
            }
            else
            {
                allItems = new string[9];
            }
            allItems[0] = language.SPECTROMETER;
            allItems[1] = language.TEMPERATURE_SENSORS;
            allItems[2] = language.REFERENCE_VOLTAGE;
            allItems[3] = language.POWER_SAVINGS;
            allItems[4] = language.WATCHDOG;
            allItems[5] = language.SET_SERIAL_NUMBER;
            allItems[6] = language.FACTORY_RESET;
            allItems[7] = language.SAVE_SETTINGS_TO_SD;
            if (hasSettingsFile)
            {
                allItems[8] = language.LOAD_SETTINGS_FROM_SD;
                allItems[9] = language.SET_FACTORY_DEFAULTS;
            }
            else
            {
                allItems[8] = language.SET_FACTORY_DEFAULTS;
            }
        }

        /// <summary>
        /// Callback for the serial-number prompt: casts the value to string, applies it to the
        /// device and persists it, returning false if any of these steps throws, including the cast
        /// of a non-string value.
        /// </summary>
        public static bool UpdateSerialNumber(Object value)
        {
            try
            {
                Core.Hardware.Device.SerialNumber = (string)value;
                // update hardware settings
                Core.Utils.Settings.Write("Device.SerialNumber", Core.Hardware.Device.SerialNumber);
                Core.Utils.Settings.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Callback for the reference-voltage prompt: only values strictly between 2 and 4 are
        /// accepted, so 3.3 is stored and returns true while 4.0 returns false with nothing
        /// changed; the cast sits outside any try, so a value that is not a boxed double throws to
        /// the caller.
        /// </summary>
        public static bool UpdateReferenceVoltage(Object value)
        {
            bool result = false;
            double refVoltage = (double)value;
            if ((refVoltage > 2) && (refVoltage < 4))
            {
                // Loads the stored value with default 3.3 and bounds 0.01 to 4.0; the following
                // lines then write, save and apply the entered value in its place.
                Core.Hardware.Device.ReferenceVoltage
                        = Core.Utils.Settings.Read("Device.ReferenceVoltage", 3.3f, 0.01f, 4.0f);
                Core.Utils.Settings.Write("Device.ReferenceVoltage", (float)refVoltage);
                Core.Utils.Settings.Save();
                Core.Hardware.Device.ReferenceVoltage = (float)refVoltage;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Stores the current row and page in the statics so reopening this menu returns to the
        /// same spot, then shows the parent setup menu.
        /// </summary>
        public override void OnLeft(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = CurrentPage;
            MenuController.Setup(new Menus.Setup.Menu());
            MenuController.Draw();
        }

        public override void OnRight(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = CurrentPage;
            // Dispatch compares the highlighted text with the phrase set, so the order of entries
            // in allItems does not affect which action runs.
            if (aCurrentMenuItemText.Equals(language.FACTORY_RESET))
            {
                // The same confirmation flow serves two actions: false here for factory reset,
                // true further down for loading settings from the card.
                MenuController.Setup(new FactoryReset(false));
                ConfirmReset.Draw(false);
            }
            else if (aCurrentMenuItemText.Equals(language.SAVE_SETTINGS_TO_SD))
            {
                Beeper.On(5);
                Drawing.ClearScreenBuffer(true);
                Processing.Draw();
                // With no card, or a card that fails while writing, the file is closed and an
                // error is shown instead.
                FileStream s = null;
                try
                {
                    string settingsFilename = "\\SD\\F75XSettings.txt";
                    if (File.Exists(settingsFilename))
                    {
                        // The existing file is deleted first because OpenWrite on an existing file
                        // does not truncate it, which would leave old bytes after a shorter
                        // export.
                        File.Delete(settingsFilename);
                    }
                    s = File.OpenWrite(settingsFilename);
                    StreamWriter s_w = new StreamWriter(s);

                    // Save app settings
                    if (Core.Environment.CurrentApp != null)
                    {
                        // The current app saves its options before the loop, so anything it writes
                        // into Settings is included in the export.
                        Core.Environment.CurrentApp.SaveOptions();
                    }

                    for (int i = 0; i < Core.Utils.Settings.Keys.Length; i++)
                    {
                        // One line per key, read from Keys and Values at the same index: key
                        // Device.SerialNumber with value 123 becomes that key, a tab, 123 and
                        // CRLF.
                        s_w.Write(Core.Utils.Settings.Keys[i] + "\t" + Core.Utils.Settings.Values[i] + "\r\n");
                    }

                    s_w.Flush();
                    s.Close();
                    GenericMessage.DrawCentered("Settings Exported.", true);
                }
                catch
                {
                    // s is still null when the delete or OpenWrite failed, so Close is only called
                    // on a stream that was opened.
                    if (s != null) s.Close();
                    GenericMessage.DrawCentered("Error exporting settings!", true);
                }
                // Runs after success or failure, so the load entry appears as soon as the file
                // exists on the card.
                SetMenuItems();
                MenuController.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.SET_FACTORY_DEFAULTS))
            {
                MenuController.Setup(new SetFactoryDefaults());
                ConfirmSetFactoryDefaults.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.SET_SERIAL_NUMBER))
            {
                TextPromptValue.ValueChanged valueChanged = new TextPromptValue.ValueChanged(Menu.UpdateSerialNumber);
                TextPromptValue aTextPromptValue = new TextPromptValue(valueChanged);
                aTextPromptValue.Type = TextPromptValueType.String;
                char[] allCharacters = new char[38] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', 'X', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
                // The field is pre-filled with the current serial number and offers digits, hyphen
                // and capital letters; two new instances of this menu are passed to the input
                // screen.
                GenericTextInput gti = new GenericTextInput(allCharacters, language.SET_SERIAL_NUMBER, Core.Hardware.Device.SerialNumber.ToCharArray(), aTextPromptValue, new Menu(), new Menu());
                MenuController.Setup(gti);
                gti.Draw(GenericDataInput.TextPromptDataType.Numeric);
            }
            else if (aCurrentMenuItemText.Equals(language.LOAD_SETTINGS_FROM_SD))
            {
                MenuController.Setup(new FactoryReset(true));
                ConfirmReset.Draw(true);
            }
            else if (aCurrentMenuItemText.Equals(language.SPECTROMETER))
            {
                MenuController.Setup(new Menus.Setup.Advanced.Spectrometer.Menu());
                MenuController.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.TEMPERATURE_SENSORS))
            {
                MenuController.Setup(new Menus.Setup.Advanced.TempAdjustment.Menu());
                MenuController.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.POWER_SAVINGS))
            {
                MenuController.Setup(new Menus.Setup.Advanced.PowerSavings.Menu());
                MenuController.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.WATCHDOG))
            {
                MenuController.Setup(new Menus.Setup.Advanced.Watchdog.Menu());
                MenuController.Draw();
            }
            else if (aCurrentMenuItemText.Equals(language.REFERENCE_VOLTAGE))
            {
                TextPromptValue.ValueChanged valueChanged = new TextPromptValue.ValueChanged(Menu.UpdateReferenceVoltage);
                TextPromptValue aTextPromptValue = new TextPromptValue(valueChanged);
                aTextPromptValue.Type = TextPromptValueType.Decimal_1;
                // Only digits and a point can be entered; the field is pre-filled with the current
                // reference voltage formatted to three places, and the result goes to
                // UpdateReferenceVoltage.
                GenericTextInput gti = new GenericTextInput("0123456789.".ToCharArray(), language.ENTER_REFERENCE_VOLTAGE, Core.Utils.StringUtils.Format(Core.Hardware.Device.ReferenceVoltage, 3).ToCharArray(), aTextPromptValue, new Menu(), new Menu());
                MenuController.Setup(gti);
                gti.Draw(GenericDataInput.TextPromptDataType.Numeric);
            }
        }
    }
}
