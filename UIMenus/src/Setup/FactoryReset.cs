/*
 * Either restores factory defaults or imports settings from a text file on the SD card, as chosen
 * by the constructor flag. In import mode, Right reads key/value lines and overwrites the value of
 * each known key in place in Settings.Values. Unknown pairs are appended as new entries, then a
 * save/load/apply sequence runs and the current app's options are reloaded. In reset mode,
 * defaults are loaded, applied and saved, and the device shuts down. Any exception during the
 * import shows an error and reloads the stored settings.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Core;
using Core.Hardware;
using Core.Screens;
using Core.Text.Menus.Setup;
using Core.Text.Menus.Setup.Advanced;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup
{
    class FactoryReset : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// No rows; the screen only waits for Left or Right.
        /// </summary>
        private string[] mMenuItems = new string[] { };

        /// <summary>
        /// True imports from the SD file, false restores factory defaults.
        /// </summary>
        private bool useSD;
        #endregion

        #region Constructor and Destructor
        public FactoryReset(bool aUseSD)
        {
            useSD = aUseSD;
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            return 1;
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
                Beeper.On(5);

                // The screen is cleared and a processing screen shown while the work runs.
                Core.Utils.Drawing.ClearScreenBuffer(true);
                Core.Screens.Processing.Draw();
                if (useSD)
                {
                    try
                    {
                        const string settingsFilePath = @"\SD\F75XSettings.txt";

                        byte[] buffer = File.ReadAllBytes(settingsFilePath);
                        // The file is decoded as UTF-8.
                        var readString = new string(Encoding.UTF8.GetChars(buffer));

                        // Split on '\n' only; the Trim calls below remove a trailing '\r' from
                        // CRLF line ends.
                        var lines = readString.Split('\n');

                        var extraKeys = "";
                        var extraValues = "";
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // The first blank line ends the import and later lines are ignored.
                            // For example, "A\t1\n\nB\t2" imports only A.
                            if (lines[i].Trim().Length == 0)
                            {
                                break;
                            }

                            // Trim also removes a trailing tab, so a line like "X\t" with an empty
                            // value becomes "X" and is then skipped.
                            var splitLine = lines[i].Trim().Split('\t');
                            // Lines without exactly one tab, such as "A" or "A\t1\t2", are
                            // skipped.
                            if (splitLine.Length == 2)
                            {
                                // Exact, case-sensitive match. If a known key is repeated, the
                                // later line wins; if an unknown key is repeated, it is appended
                                // twice.
                                int index = Array.IndexOf(Core.Utils.Settings.Keys, splitLine[0]);
                                if (index > -1)
                                {
                                    Core.Utils.Settings.Values[index] = splitLine[1];
                                }
                                else
                                {
                                    // Unknown keys are gathered into tab-separated lists; a tab
                                    // cannot stand inside a key or value, as lines split on it.
                                    extraKeys += "\t";
                                    extraValues += "\t";

                                    extraKeys += splitLine[0];
                                    extraValues += splitLine[1];
                                }
                            }
                        }

                        // Every extra entry adds a leading tab, which is dropped before the
                        // split; with no extra entries nothing is appended.
                        var extraKeysSplit = extraKeys.Length == 0 ? new string[0] : extraKeys.Substring(1).Split('\t');
                        var extraValuesSplit = extraValues.Length == 0 ? new string[0] : extraValues.Substring(1).Split('\t');

                        // For example, 40 existing keys and extra keys "\tX\tY" (split to
                        // ["X","Y"]) give arrays of 42. Both lengths use extraKeysSplit, which
                        // matches extraValuesSplit because every extra pair adds one tab to each
                        // string.
                        var newKeys = new string[Core.Utils.Settings.Keys.Length + (extraKeysSplit.Length)];
                        var newValues = new string[Core.Utils.Settings.Keys.Length + (extraKeysSplit.Length)];

                        // Existing pairs keep their indexes, and the extras follow them.
                        for (var i = 0; i < Core.Utils.Settings.Keys.Length; i++)
                        {
                            newKeys[i] = Core.Utils.Settings.Keys[i];
                            newValues[i] = Core.Utils.Settings.Values[i];
                        }

                        for (var i = 0; i < extraKeysSplit.Length; i++)
                        {
                            newKeys[Core.Utils.Settings.Keys.Length + i] = extraKeysSplit[i];
                            newValues[Core.Utils.Settings.Keys.Length + i] = extraValuesSplit[i];
                        }

                        // Both arrays are replaced together so that key i still pairs with value
                        // i.
                        Core.Utils.Settings.Keys = newKeys;
                        Core.Utils.Settings.Values = newValues;
                    }
                    catch
                    {
                        // After an error the settings stored before are loaded back and nothing is
                        // saved.
                        GenericMessage.DrawCentered("Error importing settings!", true);
                        // Known-key values may already have been changed in place in Values before
                        // the failure.
                        Core.Utils.Settings.Load();
                        MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
                        MenuController.Draw();
                        return;
                    }

                    // The merged arrays are held only in memory until this Save.
                    Core.Utils.Settings.Save();
                    Core.Utils.Settings.Load();
                    Core.Utils.Settings.Apply();
                    Core.Utils.Settings.SetFromMemory();
                    Core.Utils.Settings.Save();
                    Core.Utils.Settings.Load();

                    // CurrentApp may be null; otherwise its options are reloaded after the new
                    // settings are in place.
                    if (Core.Environment.CurrentApp != null)
                    {
                        Core.Environment.CurrentApp.LoadOptions();
                    }
                }
                else
                {
                    Core.Utils.Settings.LoadFactoryDefaults();
                    Core.Utils.Settings.Apply();
                    Core.Utils.Settings.Save();
                    Core.Utils.Settings.Load();
                    Core.Utils.Settings.Apply();
                }

                // Null for a language outside the four checked, and read only in the reset branch
                // below.
                Core.Text.Menus.Setup.Advanced.FactoryReset.AbstractBaseClass language = null;
                if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.Advanced.FactoryReset.English(); }
                else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.Advanced.FactoryReset.Portuguese(); }
                else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.Advanced.FactoryReset.Chinese(); }
                else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.Advanced.FactoryReset.Spanish(); }

                if (useSD)
                {
                    // The import message is a fixed English string.
                    GenericMessage.DrawCentered("Settings loaded.");
                }
                else
                {
                    GenericMessage.DrawCentered(language.FACTORY_RESET_COMPLETE, true);
                }
                language = null;

                // In reset mode the device is shut down and the thread sleeps forever, so the
                // beeps and menu redraw below run only after an import.
                if (!useSD)
				{
					Core.Environment.Shutdown();
					Thread.Sleep(Timeout.Infinite);
				}

                Beeper.On(250);
                Beeper.On(250);
                Beeper.On(250);

                MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
                MenuController.Draw();
            }
        }
        #endregion
    }
}
