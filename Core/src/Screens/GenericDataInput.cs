/*
 * Lets the user type a value one character at a time on the keypad. Up and Down step the character
 * under the cursor through Alphabet. Right moves the cursor on and appends a blank past the last
 * character, while Left moves it back. Stepping Right past a trailing blank, or past the point
 * where the text no longer fits, calls OnComplete, and Left at the first position calls OnCancel.
 * Every change calls Draw, which paints the caption only until captionWasDrawn is set, then
 * repaints the word row and the cursor character.
 */
using System;
using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
    public abstract class GenericDataInput : Core.UI.IMenu
    {
        public object originalValue = null;

        /// <summary>
        /// Hook for accepting Word. A false result keeps the screen open: OnKeyDown moves the
        /// cursor back one place and clears captionWasDrawn so the next Draw rebuilds the whole
        /// screen.
        /// </summary>
        public virtual bool OnComplete()
        {
            return false;
        }

        public virtual bool OnCancel()
        {
            return true;
        }
        public enum TextPromptDataType
        {
            AlphaNumeric,
            Numeric
        }
        public string Caption = "";
        /// <summary>
        /// Large moves the word row 5 pixels lower, draws a one-line caption in the large font and
        /// shows the numbers hint; the word itself is always drawn in the small font.
        /// </summary>
        internal Utils.FontUtils.FontSize FontSize = Utils.FontUtils.FontSize.Small;
        protected string[] mMenuItems = new string[] {
            " "
        };

        public int CursorX = 0;
        public int CursorY = 0;
        /// <summary>
        /// Alphabet index used for a newly appended position; the constructor replaces it with the
        /// index of ' ', which is 10 for the default alphabet, or -1 when there is no blank.
        /// </summary>
        public int DefaultAlphabetIndex = 10;

        public char[] Alphabet = new char[]{
              '0', '1', '2', '3', '4',
              '5', '6', '7', '8', '9',
              ' ',
              'A', 'B', 'C', 'D', 'E',
              'F', 'G', 'H', 'I', 'J',
              'K', 'L', 'M', 'N', 'O',
              'P', 'Q', 'R', 'S', 'T',
              'U', 'V', 'W', 'X', 'Y' ,'Z',
              '#','@','_','-','.'
            };

        public char[] Word = new char[]{' '};
        public byte MAX_LEN = 17;


        /// <summary>
        /// Set once the cursor reaches the last character or the width limit, and not reset here;
        /// from then on each Left also cuts Word off after the new cursor position.
        /// </summary>
        bool hasHitEnd = false;
        bool captionWasDrawn = false;
        private TextPromptDataType currentDataType = TextPromptDataType.AlphaNumeric;
        public int DrawingOffsetY = 85;
        public GenericDataInput(char[] aAlphabet, string aCaption, char[] aWord)
        {
            this.Alphabet = aAlphabet;
            this.Caption = aCaption;
            this.Word = aWord;
            this.CursorX = 0;
            // aWord needs at least one character; the first one is looked up with an exact-case
            // match, giving -1 when it is not in the alphabet.
            this.CursorY = Array.IndexOf(Alphabet, aWord[CursorX]);
            this.DefaultAlphabetIndex = Array.IndexOf(aAlphabet, ' ');
        }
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
            bool isFirstTime = true; // skip repeat effect the first time
            // The body repeats while the keypad still reports a key, which gives auto-repeat;
            // aKeyCode keeps the first press's value, so holding a key repeats that same action.
            while (Environment.KeyPad.keyCode != 0)
            {
                if (aKeyCode == KeyPad.KeyCode.Left)
                {
                    if (this.CursorX < 1)
                    {
                        this.OnCancel();
                    }
                    else
                    {
                        // Beyond position 15 the text before the cursor is measured, and more than
                        // 360 small-font pixels counts the same as reaching the end of the word.
                        bool large = (this.CursorX > 15);
                        if (large == true)
                        {
                            int size = Utils.FontUtils.MeasureString(Utils.FontUtils.FontSize.Small, (new string(Word).Substring(0, this.CursorX)));
                            large = (size > 360);
                        }

                        if (large)
                        {
                            hasHitEnd = true;
                        }


                        if (Word.Length - 1 <= this.CursorX)
                        {
                            hasHitEnd = true;
                        }
                        this.CursorX--;
                        // Example: Word "AB " with CursorX 2 sets hasHitEnd (3 - 1 <= 2), the
                        // cursor moves to 1 and Word is cut to "AB", dropping the trailing blank.
                        if (hasHitEnd) Word = new string(Word).Substring(0, this.CursorX + 1).ToCharArray();
                        // Upper-casing lets lower-case letters find their entry; a character still
                        // missing gives -1, which the next Up turns into 0 and the next Down into
                        // the last index.
                        this.CursorY = Array.IndexOf(this.Alphabet, char.ToUpper(Word[this.CursorX]));
                        this.Draw();
                    }
                }
                else if (aKeyCode == KeyPad.KeyCode.Right)
                {
                    this.CursorX++;

                    bool large = (this.CursorX > 15);
                    if (large == true)
                    {
                        int size = Utils.FontUtils.MeasureString(Utils.FontUtils.FontSize.Small, (new string(Word).Substring(0, this.CursorX)));
                        large = (size > 360);
                    }

                    if (large)
                    {
                        // The display buffer is about to get exceeded :) handle it like you just clicked "continue"
                        if (!OnComplete())
                        {
                            this.CursorX--;
                            this.captionWasDrawn = false;
                            this.Draw();
                        }
                    }
                    else
                    {

                        if (Word.Length - 1 <= this.CursorX)
                        {
                            hasHitEnd = true;
                        }
                        // The cursor is past the last character. Example: Word "AB" with CursorX 1
                        // moves to 2; 'B' is not blank, so Word becomes "AB " with the cursor on
                        // the new blank, and a second Right finds the blank last and calls
                        // OnComplete.
                        if (Word.Length - 1 < this.CursorX)
                        {
                            if (Word[Word.Length - 1] == ' ')
                            {
                                if (!OnComplete())
                                {
                                    this.CursorX--;
                                    this.captionWasDrawn = false;
                                    this.Draw();
                                }
                            }
                            else
                            {
                                Word = (new string(Word) + " ").ToCharArray();
                                this.CursorY = this.DefaultAlphabetIndex;
                                this.Draw();
                            }
                        }
                        else
                        {
                            this.CursorY = Array.IndexOf(this.Alphabet, Word[this.CursorX]);
                            this.Draw();
                        }
                    }

                }
                else if (aKeyCode == KeyPad.KeyCode.Down)
                {
                    // Down steps back through Alphabet, wrapping below 0 to the last index, and
                    // writes the chosen character straight into Word.
                    this.CursorY--;
                    if (this.CursorY <= -1)
                    {
                        this.CursorY = this.Alphabet.Length - 1;
                    }
                    this.Word[this.CursorX] = this.Alphabet[this.CursorY];
                    this.Draw();
                }
                else if (aKeyCode == KeyPad.KeyCode.Up)
                {
                    this.CursorY++;
                    if (this.CursorY >= this.Alphabet.Length)
                    {
                        this.CursorY = 0;
                    }
                    this.Word[this.CursorX] = this.Alphabet[this.CursorY];
                    this.Draw();
                }

                // The first pass waits 150 ms before the key is read again; later passes add 50 ms
                // only for Up and Down, so held Left and Right repeat faster.
                if (isFirstTime)
                {
                    System.Threading.Thread.Sleep(150);
                    isFirstTime = false;
                }
                else if ((aKeyCode != KeyPad.KeyCode.Right) && (aKeyCode != KeyPad.KeyCode.Left))
                {
                    System.Threading.Thread.Sleep(50);
                }
                // Clearing keyCode before SetKeyCode means the loop continues only if the key is
                // still reported; each repeat then beeps for 10, or waits 10 ms when sounds are
                // off.
                Environment.KeyPad.keyCode = 0;
                Environment.KeyPad.SetKeyCode();
                if (Environment.KeyPad.keyCode != 0)
                {
                    if (Environment.KeyPad.Sounds > 0)
                    {
                        Beeper.On(10);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }

                Environment.KeyPad.AllowPowerReset(); // let user reset while holding arrow key in
            }
        }

        public void DrawCaption()
        {
            Drawing.ClearScreenBuffer();
            // A '\n' after the first character gives two small-font lines at y 10 and 40, showing
            // only the first two parts; a '\n' at position 0 does not split.
            if (Caption.IndexOf('\n') > 0)
            {
                string[] split = Caption.Split('\n');
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, split[0], 10, 10);
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, split[1], 10, 40);
            }
            else if (FontSize == Utils.FontUtils.FontSize.Large)
            {
                Utils.LargeFont.DrawString(ref Hardware.Display.Buffer, Caption, 10, 10);
            }
            else
            {
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, Caption, 10, 10);
            }

            if ((currentDataType == TextPromptDataType.Numeric) || (FontSize == Utils.FontUtils.FontSize.Large))
            {
                Utils.TinyFont.DrawString(ref Hardware.Display.Buffer, Text.Phrases.Common.SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS, 20, 135);
            }
            else
                Utils.TinyFont.DrawString(ref Hardware.Display.Buffer, Text.Phrases.Common.SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS, 20, 135);
            Utils.TinyFont.DrawString(ref Hardware.Display.Buffer, Text.Phrases.Common.SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE, 20, 165);
            Utils.TinyFont.DrawString(ref Hardware.Display.Buffer, Text.Phrases.Common.SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT, 20, 195);
            captionWasDrawn = true;
        }


        void Draw()
        {
            Draw(currentDataType);
        }

        public void Draw(TextPromptDataType aDataType)
        {
            Draw(aDataType, true);
        }

        public void Draw(TextPromptDataType aDataType, bool aBackwards)
        {
            // During a script run nothing is drawn: Word comes from the data entry buffer and
            // OnComplete is called at once.
            if (Environment.ExecutingScript)
            {
                Word = Environment.DataEntryBuffer.ToCharArray();
                this.OnComplete();
                return;
            }
            currentDataType = aDataType;
            if (!captionWasDrawn)
            {
                Drawing.ClearScreenBuffer();
                DrawCaption();
            }
            string wordAsString = new string(Word);
            if (FontSize == Utils.FontUtils.FontSize.Large)
            {
                Drawing.DrawRectangle(10, DrawingOffsetY + 2 + 5, 390, 28 + 1, true, Drawing.PixelColor.White);
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, wordAsString, 10, DrawingOffsetY + 2 + 5);
            }
            else
            {
                Drawing.DrawRectangle(10, DrawingOffsetY + 2, 390, 28 + 1, true, Drawing.PixelColor.White);
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, wordAsString, 10, DrawingOffsetY + 2);
            }

            // Pixel offset of the cursor is the sum of the small-font widths before it; e.g.
            // widths 12 and 9 with CursorX 2 draw the cursor character at 10 + 21 = 31.
            int x = 0;
            for (int i = 0; i < CursorX; i++)
            {
                x = x + Utils.SmallFont.MeasureChar(Word[i])[0];
            }
            if (FontSize == Utils.FontUtils.FontSize.Large)
            {
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, wordAsString.Substring(CursorX, 1), 10 + x, DrawingOffsetY + 2 + 5, false);
            }
            else
            {
                Utils.SmallFont.DrawString(ref Hardware.Display.Buffer, wordAsString.Substring(CursorX, 1), 10 + x, DrawingOffsetY + 2, false);
            }

            // Updates the screen from the buffer
            Display.Update(Display.Buffer);
        }
    }
}
