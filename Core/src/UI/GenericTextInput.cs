/*
 * Takes text from the inherited character-by-character entry and turns it into a typed value when
 * the user scrolls right past the end. OnComplete, called from the base key handling, parses Word
 * by the TextPromptValue type: String is passed as is, Integer as a long, and Float and the
 * Decimal types as a double. An accepted value saves the settings unless skipSaving is set, then
 * makes the complete menu current through MenuController. A rejected value only beeps, and the
 * base class keeps the user on the entry. OnCancel switches to the cancel menu and raises the
 * Canceled flag.
 */
using System;
using Core.Hardware;
using Core.Utils;
using Core.Screens;
using Core.Text;

namespace Core.UI
{
    public class GenericTextInput : GenericDataInput
    {
        /// <summary>
        /// Either menu may be null, and then that outcome leaves the current screen in place,
        /// though an accepted value is still saved.
        /// </summary>
        IMenu CompleteMenu, CancelMenu;
        /// <summary>
        /// When true, the handler still receives the value, but Settings.Save is not called.
        /// </summary>
        bool skipSaving;

        TextPromptValue value;

        public bool Canceled = false;

        /// <summary>
        /// Only this constructor sets FontSize; the other constructors keep the base default of
        /// Small.
        /// </summary>
        public GenericTextInput(Utils.FontUtils.FontSize aFontSize, char[] aAlphabet, string aCaption, char[] aWord, TextPromptValue aValue, IMenu aCompleteMenu, IMenu aCancelMenu, bool aSkipSaving )
            : base(aAlphabet, aCaption, aWord)
        {
            value = aValue;
            CompleteMenu = aCompleteMenu;
            CancelMenu = aCancelMenu;
            this.skipSaving = aSkipSaving;
            this.FontSize = aFontSize;
        }

        public GenericTextInput(bool selectLastChar, char[] aAlphabet, string aCaption, char[] aWord, TextPromptValue aValue, IMenu aCompleteMenu, IMenu aCancelMenu, bool aSkipSaving)
            : base(aAlphabet, aCaption, aWord)
        {
            value = aValue;
            CompleteMenu = aCompleteMenu;
            CancelMenu = aCancelMenu;
            this.skipSaving = aSkipSaving;

            // Starts the cursor on the last character; for example, the word "42" with the default
            // alphabet gives CursorX 1 and CursorY 2, the index of '2'.
            if (selectLastChar)
            {
                CursorX = aWord.Length - 1;
                CursorY = Array.IndexOf(Alphabet, aWord[CursorX]);
            }
        }

        public GenericTextInput(char[] aAlphabet, string aCaption, char[] aWord, TextPromptValue aValue, IMenu aCompleteMenu, IMenu aCancelMenu) :
            base(aAlphabet, aCaption, aWord)
        {
            this.value = aValue;
            this.CompleteMenu = aCompleteMenu;
            this.CancelMenu = aCancelMenu;
            this.skipSaving = false;
        }
        public GenericTextInput(char[] aAlphabet, string aCaption, char[] aWord, TextPromptValue aValue, IMenu aCompleteMenu, IMenu aCancelMenu, bool aSkipSaving) :
            base(aAlphabet, aCaption, aWord)
        {
            this.value = aValue;
            this.CompleteMenu = aCompleteMenu;
            this.CancelMenu = aCancelMenu;
            this.skipSaving = aSkipSaving;
        }
        /// <summary>
        /// Parses Word according to the value type and passes it to the handler; a parse failure
        /// counts as rejection and only beeps.
        /// </summary>
        public override bool OnComplete()
        {
            Screens.Processing.Draw();
            bool validateAndChange = false;
            if (value.Type == TextPromptValueType.String)
            {
                validateAndChange = value.Update(new string(Word));
            }
            else if (value.Type == TextPromptValueType.Integer)
            {
                long intValue = 0;
                // The try also covers the handler call, so an exception thrown by the handler
                // counts as a rejection too.
                try
                {
                    intValue = long.Parse(new string(Word));
                    validateAndChange = value.Update(intValue);
                }
                catch (Exception E)
                {
                    intValue = 0;
                    validateAndChange = false;
                }
            }
            else if ((value.Type == TextPromptValueType.Float) ||
                    (value.Type == TextPromptValueType.Decimal_1) ||
                    (value.Type == TextPromptValueType.Decimal_2) ||
                    (value.Type == TextPromptValueType.Decimal_3) ||
                    (value.Type == TextPromptValueType.Decimal_4) ||
                    (value.Type == TextPromptValueType.Decimal_5)
                )
            {
                double doubleValue = 0.0;
                try
                {
                    // A failed TryParse is thrown so that the single catch handles both parse
                    // failures and handler failures.
                    if (!double.TryParse(new string(Word), out doubleValue))
                    {
                        throw new Exception("Error parsing value!");
                    }
                    validateAndChange = value.Update(doubleValue);
                }
                catch
                {
                    doubleValue = 0.0;
                    validateAndChange = false;
                }
            }

            // Settings are saved and the complete menu is shown only when the handler accepts the
            // value.
            if (validateAndChange)
            {
                if (this.skipSaving == false)
                {
                    GenericMessage.DrawCentered(Text.Phrases.Common.SAVING);
                    Utils.Settings.Save();
                }
                if (CompleteMenu != null)
                {
                    // The beep lasts while the complete menu is set up and drawn, and it stops
                    // afterwards.
                    Beeper.On();
                    MenuController.Setup(CompleteMenu);
                    // When Render is false, the menu is still made current but is not drawn.
                    if (MenuController.Render)
                    {
                        MenuController.Draw();
                    }
                    Beeper.Off();
                }
            }
            else
            {
                Beeper.On(1000); // just a quick beep, plus, don't want to make a habit of poping an erorr screen for the user (like previous versions did)
            }
            // On false, the base Right handling steps the cursor back and redraws the entry.
            return validateAndChange;
        }
        /// <summary>
        /// Always returns true and sets Canceled, even when there is no cancel menu to show.
        /// </summary>
        public override bool OnCancel()
        {
            // The base Left handling ignores this method's result; only the Canceled flag and the
            // menu switch have an effect.
            if (CancelMenu != null)
            {
                MenuController.Setup(CancelMenu);
                if (MenuController.Render)
                {
                    MenuController.Draw();
                }
            }
            Canceled = true;
            return true;
        }
    }
}
