using System;
using System.Threading;
using Core.Hardware;
using Core.Utils;
using Microsoft.SPOT;
using Debug = Microsoft.SPOT.Debug;

namespace Core.Screens
{
	using static Core.Text.Phrases;
	public class GenericMessage
	{
 		/// <summary>
 		/// Shows the screen without waiting, so the caller's key handler keeps control of the
 		/// keypad.
 		/// </summary>
 		public static void DrawMultiline(string aHeading, string aTitle, string[] aLines)
		{
			DrawMultiline(aHeading, aTitle, aLines, false); // default to false so as not to bother key handler
		}

 		public static void DrawMultiline(string aHeading, string aTitle, string[] aLines, bool aWaitForKeypress)
		{
			DrawMultiline(aHeading, aTitle, aLines, aWaitForKeypress, Common.PRESS_RIGHT_TO_CONTINUE);
		}

        /// <summary>
        /// Heading sits on a black band across the top 50 rows; each body line is 20 pixels below
        /// the last, starting at y 95, so about five lines fit above the prompt at y 205.
        /// </summary>
        public static void DrawMultiline(string aHeading, string aTitle, string[] aLines, bool aWaitForKeypress, string keyPressText)
        {
			Drawing.ClearScreenBuffer();

			// clear the area where we'll draw Heading so it's always drawn on black background (if we have one)
			Drawing.DrawRectangle(0, 0, 399, 50, true, Drawing.PixelColor.Black);

			SmallFont.DrawString(ref Display.Buffer, aHeading, 10, 14, false);
			SmallFont.DrawString(ref Display.Buffer, aTitle, 10, 60, true);

			for (int y = 0; y < aLines.Length; y++)
				TinyFont.DrawString(ref Display.Buffer, aLines[y], 10, 95 + y * 20, true);

			// While a script is running the screen is only drawn, never blocked on a key, so the
			// script can go on.
			if (aWaitForKeypress && !Environment.ExecutingScript)
			{
				SmallFont.DrawString(ref Display.Buffer, keyPressText, 10, 205, true);
				Debug.GC(false);
				Display.Update(Display.Buffer);

                // Only the power key stays live while we wait, and keyCode is cleared first so a
                // keypress from before the screen appeared cannot end the wait at once.
                Environment.KeyPad.OnlyAllowPower = true;
                Environment.KeyPad.keyCode = 0;
                Environment.KeyPad.SetKeyCode();
				while (Environment.KeyPad.keyCode == 0)
				{
					// making sure we can get out of this loop from menu MainCommunications
					// or someone else that doesn't properly wait for any key to be pressed before returning
					Watchdog.Reset();
					Environment.KeyPad.SetKeyCode();
					Thread.Sleep(100);
				}

                // if we got to this point, we know someone pressed a key
                KeyPad.PlaySound();

                // clear the key code so we don't repeatedly do this same loop
                // while within a menu that waits for the next keypress on its own
                Environment.KeyPad.keyCode = 0;
				// The order matters: keypad restrictions are lifted and the key interrupt and
				// handler reset only after keyCode is cleared, so the calling menu does not see
				// this same key again.
				Environment.KeyPad.OnlyAllowPower = false;
                Environment.KeyPad.SetKeyCode();

				Environment.lastKeypress = 0;
				Environment.KeyPad.ReEnableKeyInterrupt();
                Environment.ResetKeyHandler();
                Environment.KeyPad.AllowPowerReset();
			}
			else
			{
				Debug.GC(false);
				Display.Update(Display.Buffer);
			}
        }

        public static void DrawCentered(string aText)
        {
            DrawCentered(aText, false);
        }

        public static void DrawCentered(bool aUpdateScreen, string aText)
        {
            DrawCentered(aUpdateScreen, aText, false, Common.PRESS_RIGHT_TO_CONTINUE); // call down below
        }

        public static void DrawCentered(string aText, bool aWaitForKeypress)
        {
            DrawCentered(aText, aWaitForKeypress, Common.PRESS_RIGHT_TO_CONTINUE);
        }

        public static void DrawCentered(string aText, bool aWaitForKeypress, string aPausePhrase)
        {
            DrawCentered(true, aText, aWaitForKeypress, aPausePhrase);
        }

        /// <summary>
        /// Text wider than 390 pixels is cut one character at a time and given "..." until it fits
        /// inside the 400-pixel screen with a margin.
        /// </summary>
        public static void DrawCentered(bool aUpdateScreen, string aText, bool aWaitForKeypress, string aPausePhrase)
        {
            if (aUpdateScreen)
                Drawing.ClearScreenBuffer(true);
            
            string text = aText;

            int c = 0;
            int charactersCut = 0;
            while (FontUtils.MeasureString(FontUtils.FontSize.Small, text) > 390)
            {
                // The cut always starts from the full text, so each pass drops one more character
                // than the one before it.
                text = aText.Substring(0, aText.Length - charactersCut) + "...";
                charactersCut++;
            }

            foreach (char cText in text)
                c += SmallFont.MeasureChar(cText)[0];

            int x = 200; // half of 400
            // Centring example: a string 100 pixels wide starts at x 200 - 50 = 150.
            int xx = x - c / 2;
            // Height comes from the first character, so an empty string throws here.
            int yh = SmallFont.MeasureChar(text.ToCharArray()[0])[1]; // using [1] isn't ideal...
            int yy = 120 - yh / 2;

            SmallFont.DrawString(ref Display.Buffer, text, xx, yy, false);

            // With aUpdateScreen false the buffer is neither cleared nor pushed here, which lets a
            // caller add more before showing it.
            if (aUpdateScreen)
				Display.Update(Display.Buffer);

            if (aWaitForKeypress)
            {
                TinyFont.DrawString(ref Display.Buffer, aPausePhrase, 10, 225, false);
                Debug.GC(false);
                Display.Update(Display.Buffer);

                Environment.KeyPad.OnlyAllowPower = true;

                Environment.KeyPad.keyCode = 0;
                Environment.KeyPad.SetKeyCode();
 				while (Environment.KeyPad.keyCode == 0)
				{
					// making sure we can get out of this loop from menu MainCommunications
					// or someone else that doesn't properly wait for any key to be pressed before returning
					Watchdog.Reset();
					Environment.KeyPad.SetKeyCode();
					Thread.Sleep(100);
				}

                // if we got to this point, we know someone pressed a key
                KeyPad.PlaySound();

                // clear the key code so we don't repeatedly do this same loop
                // while within a menu that waits for the next keypress on its own
                Environment.KeyPad.keyCode = 0;
                Environment.KeyPad.OnlyAllowPower = false;
                Environment.KeyPad.SetKeyCode();

                Environment.lastKeypress = 0;
                Environment.KeyPad.ReEnableKeyInterrupt();
                Environment.ResetKeyHandler();
                Environment.KeyPad.AllowPowerReset();
            }
        }

        /// <summary>
        /// Draws two caption-and-value pairs stacked and centred, each row 5 pixels below the one
        /// above it; every string must be non-empty because its first character sets the row
        /// height.
        /// </summary>
        public static void DrawCenteredLargeFont(string aText, string aText2, string aTextCaption, string aText2Caption)
        {
            Drawing.ClearScreenBuffer(true);

			int c = 0;

            // Calculate horizontal centered position (x) for the caption for the first measurement
            foreach (char cText in aTextCaption)
                c += FontUtils.MeasureChar(FontUtils.FontSize.Tiny, cText)[0];

			int x = 200; // half of 400
			int xx = x - c / 2;
			int yh = FontUtils.MeasureChar(FontUtils.FontSize.Tiny, aTextCaption.ToCharArray()[0])[1];
			int yy = 28;

			TinyFont.DrawString(ref Display.Buffer, aTextCaption, xx, yy, false);

			yy += 5 + yh;
			c = 0;

            // Calculate horizontal centered position (x) for the first measurement
            foreach (char cText in aText)
                c += FontUtils.MeasureChar(FontUtils.FontSize.Large, cText)[0];

			x = 200; // half of 400
			xx = x - c / 2;
			yh = FontUtils.MeasureChar(FontUtils.FontSize.Large, aText.ToCharArray()[0])[1];

			LargeFont.DrawString(ref Display.Buffer, aText, xx, yy, false);

			yy += 5 + yh;
			c = 0;

			// Calculate horizontal centered position (x) for the caption for the second measurement
			foreach (char cText in aText2Caption)
				c += FontUtils.MeasureChar(FontUtils.FontSize.Tiny, cText)[0];

			x = 200; // half of 400
			xx = x - c / 2;
			yh = FontUtils.MeasureChar(FontUtils.FontSize.Tiny, aText2Caption.ToCharArray()[0])[1];

			TinyFont.DrawString(ref Display.Buffer, aText2Caption, xx, yy, false);

			yy += 5 + yh;
			c = 0;

            // Calculate horizontal centered position (x) for the second measurement
            foreach (char cText in aText2)
                c += FontUtils.MeasureChar(FontUtils.FontSize.Large, cText)[0];

			x = 200; // half of 400
			xx = x - c / 2;

			LargeFont.DrawString(ref Display.Buffer, aText2, xx, yy, false);

			Display.Update(Display.Buffer);
        }
    }
}
