/*
 * Lets the user view and edit six spectrometer coefficients, C0 to C5. Right on a row reads that
 * coefficient's stored text from Settings and opens a GenericTextInput prompt pre-filled with it.
 * The prompt is handed a TextPromptValue that wraps the matching UpdateCn delegate. That delegate
 * calls UpdateCoefficient, which checks the text, writes it back and reloads all six values into
 * SpectraUtils. The public static CurrentSelectedItem carries the highlighted row across the fresh
 * instances created on each screen change, and Left returns to the spectrometer Menu.
 */
using System;
using Core.Hardware;
using Core.Screens;
using Core.Text.Menus.Setup.GPSReceiver;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup.Advanced.Spectrometer
{
    class PixelCoefficients : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// 1-based row, public and static so a new instance created after the prompt or after
        /// leaving highlights the coefficient last used.
        /// </summary>
        public static int CurrentSelectedItem = 1;

        /// <summary>
        /// Set by the constructor from OldSettings.Language, and left null for any language other
        /// than the four it checks.
        /// </summary>
        private Core.Text.Menus.Setup.Advanced.Spectrometer.AbstractBaseClass language = null;

        /// <summary>
        /// Position n holds the name whose digit is also the suffix of the key
        /// "Device.Spectrometer.Cn", so 1-based row r edits key C(r-1).
        /// </summary>
        private string[] mMenuItems = new string[] { "C0", "C1", "C2", "C3", "C4", "C5" };
        #endregion

        #region Constructor and Destructor
        public PixelCoefficients()
        {
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.Advanced.Spectrometer.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.Advanced.Spectrometer.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.Advanced.Spectrometer.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.Advanced.Spectrometer.Spanish(); }
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        /// <summary>
        /// One wrapper per coefficient, so each ValueChanged delegate carries its own fixed index
        /// into UpdateCoefficient.
        /// </summary>
        public static bool UpdateC0(object value)
        {
            return UpdateCoefficient(0, value);
        }
        public static bool UpdateC1(object value)
        {
            return UpdateCoefficient(1, value);
        }
        public static bool UpdateC2(object value)
        {
            return UpdateCoefficient(2, value);
        }
        public static bool UpdateC3(object value)
        {
            return UpdateCoefficient(3, value);
        }
        public static bool UpdateC4(object value)
        {
            return UpdateCoefficient(4, value);
        }
        public static bool UpdateC5(object value)
        {
            return UpdateCoefficient(5, value);
        }

        /// <summary>
        /// Returns true only when the text parses as a double strictly inside ±float.MaxValue. For
        /// example, "3.3" is written and gives true, while "1E39" parses but lies above
        /// float.MaxValue (about 3.4E38) and gives false with nothing written. A null string fails
        /// TryParse and gives false, but an object that is not a string throws at the cast.
        /// </summary>
        private static bool UpdateCoefficient(int aCoefficient, object value)
        {
            bool result = false;
            string strValue = (string)value;
            double dValue = 0;
            if (double.TryParse(strValue, out dValue))
            {
                // Both bounds are exclusive, so a value that is exactly ±float.MaxValue is
                // rejected too.
                if (dValue > -float.MaxValue &&
                    dValue < float.MaxValue)
                {
                    // The text is stored exactly as entered, not the parsed dValue, so the user's
                    // own formatting (for example "1.5E-3") is what ends up in Settings.
                    Core.Utils.Settings.Write("Device.Spectrometer.C" + aCoefficient, (string)value);
                    // All six are reloaded, not only the changed one, so SpectraUtils always holds
                    // whatever Settings.Read returns with these float defaults (300, 3.3, then 0)
                    // and the -9999 and 9999 arguments.
                    Core.Utils.SpectraUtils.C0 = Core.Utils.Settings.Read("Device.Spectrometer.C0", 300.0f, -9999, 9999);
                    Core.Utils.SpectraUtils.C1 = Core.Utils.Settings.Read("Device.Spectrometer.C1", 3.3f, -9999, 9999);
                    Core.Utils.SpectraUtils.C2 = Core.Utils.Settings.Read("Device.Spectrometer.C2", 0.0f, -9999, 9999);
                    Core.Utils.SpectraUtils.C3 = Core.Utils.Settings.Read("Device.Spectrometer.C3", 0.0f, -9999, 9999);
                    Core.Utils.SpectraUtils.C4 = Core.Utils.Settings.Read("Device.Spectrometer.C4", 0.0f, -9999, 9999);
                    Core.Utils.SpectraUtils.C5 = Core.Utils.Settings.Read("Device.Spectrometer.C5", 0.0f, -9999, 9999);
                    result = true;
                }
            }

            return result;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                // Saved before leaving so that returning to this menu highlights the same row.
                CurrentSelectedItem = MenuController.CurrentMenuItem;
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
				// Saved here because the text input is given new PixelCoefficients instances, and
				// their DefaultItem reads this static value.
				CurrentSelectedItem = MenuController.CurrentMenuItem;
				/*
				 *  Load current values
				 */
				string strValue = "";
				TextPromptValue.ValueChanged methodCall = null;
				// CurrentMenuItem is 1-based, so subtracting 1 gives the coefficient index 0 to 5.
				// For example, row 3 gives 2, which reads key "Device.Spectrometer.C2" with
				// default "0" and binds UpdateC2. Any other index leaves strValue as "" and
				// methodCall as null.
				switch (MenuController.CurrentMenuItem - 1)
                {
                    case 0:
                        // The text defaults "300", "3.3" and "0" match the float defaults used
                        // when UpdateCoefficient reloads the values.
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "300", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC0);
                        break;
                    case 1:
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "3.3", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC1);
                        break;
                    case 2:
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "0", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC2);
                        break;
                    case 3:
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "0", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC3);
                        break;
                    case 4:
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "0", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC4);
                        break;
                    case 5:
                        strValue = Core.Utils.Settings.Read("Device.Spectrometer.C" + (MenuController.CurrentMenuItem - 1), "0", 64);
                        methodCall = new TextPromptValue.ValueChanged(UpdateC5);
                        break;
                }
                /*
				 *  Make sure we don't pass a zero length string value back to the GenericTextInput
				 */
                if (strValue.Trim().Length == 0)
                {
                    // Empty or whitespace-only stored text becomes "0" before it is handed to the
                    // input as its starting characters.
                    strValue = "0";
                }
                TextPromptValue value = new TextPromptValue(methodCall);
				// String type matches the (string) cast in UpdateCoefficient.
				value.Type = TextPromptValueType.String;
				
                // The allowed characters are digits, E, minus and dot, so scientific notation such
                // as 1.5E-3 can be typed. "%C" in the prompt text is replaced by the row's name,
                // for example "C2".
                GenericTextInput gdi = new GenericTextInput("0123456789E-.".ToCharArray(),
                        Core.Utils.StringUtils.Replace(language.PIXEL_COEFFICIENT_PROMPT, "%C", mMenuItems[MenuController.CurrentMenuItem - 1]),
                        strValue.ToCharArray(),
                        value,
                        new PixelCoefficients(),
                        new PixelCoefficients());
                MenuController.Setup(gdi);
                // The input screen is drawn by calling its own Draw rather than
                // MenuController.Draw.
                gdi.Draw(GenericDataInput.TextPromptDataType.AlphaNumeric);
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                // Up and Down only move the highlight, and nothing is written.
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
