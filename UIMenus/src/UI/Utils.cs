/*
 * Runs blocking input dialogs for decimal, integer and text values, and a generic menu, and also
 * draws graphs, a progress screen and several screen changes. Each dialog is installed through
 * MenuController and then polled every 10 ms until its value callback stores an accepted result in
 * a static field, the dialog is canceled, the environment shuts down, or ExitMenu is raised. Each
 * dialog kind keeps its bounds and result in static fields, so only one dialog of a kind can be
 * awaited at a time. The screen helpers set Core.Environment's current lot and file before setting
 * up the next menu.
 */
using System;

using Microsoft.SPOT;

using Core;
using Core.Screens;
using Core.UI;
using Core.Utils;

namespace UI
{
    public class Utils
    {
        /// <summary>
        /// Pixel width above which DrawProgressBar shortens status strings and ends them with
        /// "...".
        /// </summary>
        private const int STRING_DISPLAY_LIMIT = 380;
        /// <summary>
        /// Top edge and height of the progress bar rectangle.
        /// </summary>
        private const int GRAPH_Y = 125;
        private const int GRAPH_HEIGHT = 54;


        #region Private fields

        private static float decimalInputDialogMinValue = float.MinValue;

        private static float decimalInputDialogMaxValue = float.MaxValue;

        /// <summary>
        /// Holds float.MinValue until DecimalInputDialogValueChanged accepts a value, which is the
        /// signal that ends DecimalInput's wait loop.
        /// </summary>
        private static float DecimalInputDialogClosed = float.MinValue;

        private static int IntegerInputDialogMinValue = int.MinValue;

        private static int IntegerInputDialogMaxValue = int.MaxValue;

        /// <summary>
        /// Holds int.MinValue until IntegerInputDialogValueChanged accepts a value, which ends
        /// IntegerInput's wait loop.
        /// </summary>
        private static int IntegerInputDialogClosed = int.MinValue;

        /// <summary>
        /// Holds an empty string until TextInputDialogValueChanged stores a non-empty string, which
        /// ends TextInput's wait loop.
        /// </summary>
        private static string TextInputDialogClosed = string.Empty;

        #endregion

        #region Public Static Properties

        public static string TEXT_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_-.0123456789";
        /// <summary>
        /// Unlike TEXT_ALPHABET, this set contains a backslash and no period.
        /// </summary>
        public static string LOT_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_\\-0123456789";

        /// <summary>
        /// When set, this breaks every wait loop here. ShowMenu clears it before it waits, but the
        /// input methods do not clear it, so a flag that is still set ends them at once.
        /// </summary>
        public static bool ExitMenu = false;

        #endregion
        #region Decimal Input Handling

        /// <summary>
        /// The value must be a boxed double, or the cast throws. Returning false rejects the value
        /// and leaves the result unset, so the wait continues. For example, with bounds 0..10, the
        /// value 12.5 is rejected and 7.25 is stored.
        /// </summary>
        private static bool DecimalInputDialogValueChanged(object value)
        {
            var val = (double)value;

            if (val < decimalInputDialogMinValue || val > decimalInputDialogMaxValue)
                return false;
            DecimalInputDialogClosed = (float)val;
            return true;
        }

        #endregion

        #region Public Methods
        #region Decimal Input Methods

        /// <summary>
        /// Blocks until the dialog finishes. It returns the accepted value, or the clamped
        /// aCurrentValue on cancel. If shutdown or ExitMenu interrupts before any value is
        /// accepted, it returns float.MinValue.
        /// </summary>
        public static float DecimalInput(string aPrompt, float aCurrentValue, float aMinValue, float aMaxValue, int aDecimalPlaces)
        {
            // The result is reset before the dialog is installed, so that a value left by a
            // previous dialog cannot end this wait at once.
            DecimalInputDialogClosed = float.MinValue;
            Core.Screens.TextPromptValue.ValueChanged onValueChanged = DecimalInputDialogValueChanged;

            var tpv = new TextPromptValue(onValueChanged);

            decimalInputDialogMaxValue = aMaxValue;
            decimalInputDialogMinValue = aMinValue;

            // With bounds 0..5 and a current value of 7, the dialog shows 5, and 5 is returned on
            // cancel.
            if (aCurrentValue > decimalInputDialogMaxValue)
                aCurrentValue = decimalInputDialogMaxValue;
            if (aCurrentValue < decimalInputDialogMinValue)
                aCurrentValue = decimalInputDialogMinValue;


            // A decimal-places value outside 1..5 leaves tpv.Type at whatever the TextPromptValue
            // constructor set.
            if (aDecimalPlaces == 1)
                tpv.Type = TextPromptValueType.Decimal_1;
            else if (aDecimalPlaces == 2)
                tpv.Type = TextPromptValueType.Decimal_2;
            else if (aDecimalPlaces == 3)
                tpv.Type = TextPromptValueType.Decimal_3;
            else if (aDecimalPlaces == 4)
                tpv.Type = TextPromptValueType.Decimal_4;
            else if (aDecimalPlaces == 5)
                tpv.Type = TextPromptValueType.Decimal_5;

            string alphabet = "0123456789.";
            // The minus key is offered only when the lower bound allows negative values.
            if (aMinValue < 0)
                alphabet += "-";

            var tpd = new GenericTextInput(alphabet.ToCharArray(), aPrompt,
                Core.Utils.StringUtils.Format(aCurrentValue, aDecimalPlaces).ToCharArray(), tpv, null, null);

            MenuController.Setup(tpd);

            tpd.Draw(GenericDataInput.TextPromptDataType.AlphaNumeric);

            // The loop ends on cancel, on an accepted value, on shutdown or on ExitMenu.
            while (!tpd.Canceled) //while we're still doing stuff, just sleep
            {
                if (DecimalInputDialogClosed != float.MinValue)
                    break;
                if (Core.Environment.ShuttingDown || ExitMenu)
                    break;
                System.Threading.Thread.Sleep(10);
            }

            // On an interrupt this returns the raw result field, which is float.MinValue if
            // nothing was accepted.
            if (Core.Environment.ShuttingDown || ExitMenu)
                return DecimalInputDialogClosed;

            tpd = null;

            // The dialog was canceled without an accepted value.
            if (DecimalInputDialogClosed == float.MinValue)
                return aCurrentValue;
            return DecimalInputDialogClosed;
        }
        #endregion

        #region Integer Input Handling

        /// <summary>
        /// The checked cast rejects a long outside int range before the inclusive bounds test. For
        /// example, with bounds 1..99, the value 100 is rejected and the wait continues.
        /// </summary>
        private static bool IntegerInputDialogValueChanged(object value)
        {
            int val = 0;
            try //output from text will be a long
            {
                // A long beyond int range throws here and is rejected.
                val = checked((int)((long)value));
            }
            catch (Exception)
            {
                return false;
            }

            if (val < IntegerInputDialogMinValue || val > IntegerInputDialogMaxValue)
                return false;
            IntegerInputDialogClosed = val;
            return true;
        }

        #endregion

        #region Integer Input Methods

        /// <summary>
        /// Blocks the same way as DecimalInput. On an interrupt before acceptance it returns
        /// int.MinValue.
        /// </summary>
        public static int IntegerInput(string aPrompt, int aCurrentValue, int aMinVal, int aMaxVal)
        {
            // The sentinel and bounds are reset before the callback can run, so stale state from a
            // previous call cannot leak in.
            IntegerInputDialogClosed = int.MinValue;
            IntegerInputDialogMinValue = aMinVal;
            IntegerInputDialogMaxValue = aMaxVal;

            Core.Screens.TextPromptValue.ValueChanged onValueChanged = IntegerInputDialogValueChanged;

            var tpv = new TextPromptValue(onValueChanged);
            tpv.Type = TextPromptValueType.Integer;

            // The minus key is offered only when negative values are allowed.
            string alphabet = aMinVal < 0 ? "-0123456789" : "0123456789";

            var tpd = new GenericTextInput(alphabet.ToCharArray(), aPrompt, aCurrentValue.ToString().ToCharArray(), tpv, null, null);

            MenuController.Setup(tpd);

            tpd.Draw(GenericDataInput.TextPromptDataType.AlphaNumeric);

            while (!tpd.Canceled) //while we're still doing stuff, just sleep
            {
                if (IntegerInputDialogClosed != int.MinValue)
                    break;
                if (Core.Environment.ShuttingDown || ExitMenu)
                    break;
                System.Threading.Thread.Sleep(10);
            }

            // This is int.MinValue unless a value was already accepted.
            if (Core.Environment.ShuttingDown || ExitMenu)
                return IntegerInputDialogClosed;

            tpd = null;

            if (IntegerInputDialogClosed == int.MinValue)
                return aCurrentValue;
            return IntegerInputDialogClosed;
        }
        #endregion

        #region Text Input Handling

        /// <summary>
        /// Any string is accepted. An empty string leaves the field equal to the sentinel, so it
        /// does not end TextInput's wait.
        /// </summary>
        private static bool TextInputDialogValueChanged(object value)
        {
            TextInputDialogClosed = (string)value;
            return true;
        }

        #endregion

        #region Text Input Methods

        /// <summary>
        /// An empty current value is shown as a single space.
        /// </summary>
        public static string TextInput(string aPrompt, string aCurrentValue)
        {
            if (aCurrentValue == "")
                aCurrentValue = " ";

            return TextInput(TEXT_ALPHABET, aPrompt, aCurrentValue);
        }

        public static string TextInput(string aAlphabet, string aPrompt, string aCurrentValue)
        {
            // Keypad handling is reset and key interrupts are re-enabled so that keys reach the
            // new dialog.
            Core.Environment.ResetKeyHandler();
            Core.Hardware.KeyPad.HandlingKeypress = false;
            Core.Environment.KeyPad.IgnoreKeys = false;
            Core.Environment.KeyPad.ReEnableKeyInterrupt();

            TextInputDialogClosed = string.Empty;
            // A current value that is blank or only spaces is replaced by one space. A null value
            // throws here.
            if (aCurrentValue.Trim().Length == 0)
                aCurrentValue = " ";

            Core.Screens.TextPromptValue.ValueChanged onValueChanged = TextInputDialogValueChanged;

            var tpv = new TextPromptValue(onValueChanged);
            tpv.Type = TextPromptValueType.String;

            var tpd = new GenericTextInput(aAlphabet.ToCharArray(), aPrompt, aCurrentValue.ToCharArray(), tpv, null, null);

            MenuController.Setup(tpd);

            tpd.Draw(GenericDataInput.TextPromptDataType.AlphaNumeric);

            while (!tpd.Canceled) //while we're still doing stuff, just sleep
            {
                if (TextInputDialogClosed != string.Empty)
                    break;
                if (Core.Environment.ShuttingDown || ExitMenu)
                    break;
                System.Threading.Thread.Sleep(10);
            }

            // Unlike the numeric methods, an interrupt returns the initial value, which may be the
            // substituted space.
            if (Core.Environment.ShuttingDown || ExitMenu)
                return aCurrentValue;

            tpd = null;

            // The accepted text is trimmed, so an entry made only of spaces comes back as "".
            if (TextInputDialogClosed != string.Empty) //trim spaces automatically off the ends
                return TextInputDialogClosed.Trim();
            else
                return aCurrentValue;
        }

        #endregion

        #region Graphs

        /// <summary>
        /// Scales the vertical axis to the data's own extremes, passing MinMax's elements 0 and 1
        /// as the minimum and maximum.
        /// </summary>
        public static void DrawSpectra(int aXScalar, int aXOffset, int aDataFirstPixel, int aDataLastPixel, float[] aData, int aGraphHeight, int aGraphY)
        {
            var minMax = MathUtils.MinMax(aData);
            DrawSpectra(aXScalar, aXOffset, aDataFirstPixel, aDataLastPixel, aData, minMax[0], minMax[1], aGraphHeight, aGraphY);
        }

        public static void DrawSpectra(int aXScalar, int aXOffset, int aDataFirstPixel, int aDataLastPixel, float[] aData, float aDataMinValue, float aDataMaxValue, int aGraphHeight, int aGraphY)
        {
            DrawSpectra(aXScalar, aXOffset, aDataFirstPixel, aDataLastPixel, aData, aDataMinValue, aDataMaxValue, aGraphHeight, aGraphY, Drawing.PixelColor.Black);
        }

        /// <summary>
        /// Sample i is drawn at x = (i - aDataFirstPixel + aXOffset) * aXScalar. Its y maps the
        /// minimum to aGraphY + aGraphHeight and the maximum to aGraphY. For example, with min 0,
        /// max 10, height 54 and graphY 125, a sample of 5 gives y = 125 + 54 - 27 = 152. Each
        /// point is aXScalar pixels wide and 2 pixels tall.
        /// </summary>
        public static void DrawSpectra(int aXScalar, int aXOffset, int aDataFirstPixel, int aDataLastPixel, float[] aData, float aDataMinValue, float aDataMaxValue, int aGraphHeight, int aGraphY, Drawing.PixelColor aColor)
        {
            int x, y;
            // When every sample is equal the range is zero; a range of 1 then draws them on the
            // graph's bottom line.
            var range = aDataMaxValue - aDataMinValue;
            if (range == 0) range = 1;

            // Any exception, such as an index beyond aData, stops the drawing and shows "Error
            // drawing".
            try
            {
                for (int i = aDataFirstPixel; i < aDataLastPixel; i++)
                {
                    x = (int)((i - aDataFirstPixel + aXOffset) * aXScalar);
                    y = (int)(aGraphY + aGraphHeight - ((aData[i] - aDataMinValue) / range) * aGraphHeight);
                    // Points with x outside 1..398 or y outside 1..238 are skipped.
                    if (x > 0 && x < 399 && y > 0 && y < 239)
                    {
                        for (int j = 0; j < aXScalar; j++)
                        {
                            Drawing.SetPixel(x + j, y, true, aColor);
                            Drawing.SetPixel(x + j, y + 1, true, aColor); // 2 pixels wide line
                        }
                    }
                }
            }
            catch
            {
                Core.Screens.GenericMessage.DrawCentered("Error drawing");
            }
        }

        public static void DrawProgressBar(string aTitle, string aStatus, string aTinyStatus, float aProgress)
        {
            Drawing.ClearScreenBuffer(true);
            string s = aStatus;
            int i = 0;
            // The first pass only appends "..." to the full string. Each later pass drops one more
            // character from the end, until the small-font width is within the limit.
            while (FontUtils.MeasureString(FontUtils.FontSize.Small, s) > STRING_DISPLAY_LIMIT)
            {
                s = aStatus.Substring(0, aStatus.Length - i) + "...";
                i++;
            }
            LargeFont.DrawString(ref Core.Hardware.Display.Buffer, aTitle, 5, 8);
            SmallFont.DrawString(ref Core.Hardware.Display.Buffer, s, 5, 190);
            s = aTinyStatus;
            i = 0;
            while (FontUtils.MeasureString(FontUtils.FontSize.Tiny, s) > STRING_DISPLAY_LIMIT)
            {
                s = aTinyStatus.Substring(0, aTinyStatus.Length - i) + "...";
                i++;
            }
            TinyFont.DrawString(ref Core.Hardware.Display.Buffer, s, 5, 222);
            // The bar width is 396 * aProgress, clamped to 1..396. For example, a progress of 0.5
            // gives 198 pixels.
            Drawing.DrawRectangle(0, GRAPH_Y, (int)Math.Max(1, Math.Min(396, 396 * aProgress)), GRAPH_HEIGHT, true, Drawing.PixelColor.Black);
            // Only here does the redrawn buffer reach the display.
            Core.Hardware.Display.Update(Core.Hardware.Display.Buffer);
        }

        #endregion

        /// <summary>
        /// For a directory, CurrentFile becomes the directory's full path. CurrentLot becomes "\\"
        /// when the parent is the root folder, or otherwise the parent's relative lot path. For a
        /// file, CurrentFile becomes the file name and CurrentLot becomes the relative lot path of
        /// its directory. For any other path, the file is cleared and the lot is set to the root.
        /// The Browse menu is then opened.
        /// </summary>
        public static void ShowMeasurement(string aFilePath)
        {
            System.IO.DirectoryInfo dir;
            if (System.IO.Directory.Exists(aFilePath))
            {
                dir = new System.IO.DirectoryInfo(aFilePath);
                if (Core.Utils.LotUtils.IsRootFolder(dir.Parent.FullName))
                {
                    Core.Environment.CurrentLot = "\\";
                    Core.Environment.CurrentFile = dir.FullName;
                }
                else
                {
                    Core.Environment.CurrentLot = Core.Utils.LotUtils.GetRelativeLotPath(dir.Parent.FullName);
                    Core.Environment.CurrentFile = dir.FullName;
                }
            }
            else if (System.IO.File.Exists(aFilePath))
            {
                Core.Environment.CurrentFile = System.IO.Path.GetFileName(aFilePath);
                Core.Environment.CurrentLot = Core.Utils.LotUtils.GetRelativeLotPath(System.IO.Path.GetDirectoryName(aFilePath));
            }
            else
            {
                Core.Environment.CurrentFile = "";
                Core.Environment.CurrentLot = "\\";
            }
            var m = new Menus.Lots.Browse();
            Core.UI.MenuController.Setup(m);
            MenuController.Render = true;
            m.Draw();
        }

        /// <summary>
        /// Render is enabled before Setup, and the default item is set after Setup and before Draw.
        /// </summary>
        public static void ShowMainMenu(int aDefaultMenuItem)
        {
            MenuController.Render = true;
            Core.UI.MenuController.Setup(new Menus.MainMenu());
            Menus.MainMenu.CurrentSelectedItem = aDefaultMenuItem;

            Core.UI.MenuController.Draw();
        }

        /// <summary>
        /// The Splash menu is made the active controller menu, and a separate Core.Screens.Splash
        /// is drawn directly.
        /// </summary>
        public static void ShowSplash()
        {
            MenuController.Setup(new Menus.Splash());
            var s = new Core.Screens.Splash();
            s.Draw(true, true);
            s = null;
        }

        /// <summary>
        /// Display a generic menu given the menu items in an array
        /// </summary>
        public static string ShowMenu(string[] aMenuItems, string aDefaultSelection)
        {
            // Keypad state is reset so that keys reach the new menu. Selection and ExitMenu are
            // cleared after drawing, and then the method polls until a selection appears. On an
            // interrupt it returns "<-".
            Core.Environment.ResetKeyHandler();
            Core.Hardware.KeyPad.HandlingKeypress = false;
            Core.Environment.KeyPad.IgnoreKeys = false;
            Core.Environment.KeyPad.ReEnableKeyInterrupt();

            var gm = new GenericMenu(aMenuItems, aDefaultSelection);
            MenuController.Setup(gm);
            MenuController.Render = true;
            MenuController.Draw();
            GenericMenu.Selection = "";
            ExitMenu = false;
            while (GenericMenu.Selection == "" && !Core.Environment.ShuttingDown && !ExitMenu)
                System.Threading.Thread.Sleep(10);

            if (ExitMenu || Core.Environment.ShuttingDown)
                return "<-";
            else
                return GenericMenu.Selection;
        }

        /// <summary>
        /// Unlike ShowMeasurement, this uses the raw directory part of aPath as the lot and the
        /// full path as the file, without checking that they exist.
        /// </summary>
        public static void Navigate(string aPath)
        {
            Core.Environment.CurrentLot = System.IO.Path.GetDirectoryName(aPath);
            Core.Environment.CurrentFile = aPath;
            var m = new Menus.Lots.Browse();
            Core.UI.MenuController.Setup(m);
            m.Draw();
        }

        #endregion
    }
}
