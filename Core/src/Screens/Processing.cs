using System;

using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public static class Processing
	{
		public static void Draw()
		{
			Draw(true);
		}

		/// <summary>
		/// Progress is shown as one dot per step after the processing phrase.
		/// </summary>
		public static void DrawEx(int aNumberOfDots)
		{
			DrawEx(true, aNumberOfDots);
		}

		// same as below but with number of dots after the word processing indiciating progress
		public static void DrawEx(bool aDisplay, int aNumberOfDots)
		{
			Drawing.ClearScreenBuffer(true);

			// show that work is progressing with # of dots
			Utils.Drawing.DrawRectangle(0, 165, 399, 74, true, Utils.Drawing.PixelColor.Black);

			string mDots = "";
			for (int i = 0; i < aNumberOfDots; i++)
				mDots += ".";

			// calculate vertical centered position
			string text = Text.Phrases.Common.PROCESSING;
			// The text is centred vertically on row 120 and placed at x 135.
			int height = SmallFont.MeasureChar(text[0])[1];
			int y = 120 - height / 2;
			SmallFont.DrawString(ref Display.Buffer, Text.Phrases.Common.PROCESSING + mDots, 135, y, false);

			if (aDisplay)
				Display.Update(Display.Buffer);

			// Memory is collected after each progress redraw.
			Utils.GC.Collect();
		}

		public static void Draw(bool aDisplay)
		{
			Drawing.ClearScreenBuffer(true);

			Utils.Drawing.DrawRectangle(0, 165, 399, 74, true, Utils.Drawing.PixelColor.Black);

			// calculate horizontal centered position
			string text = "Processing...";
			int width = 0;
			foreach (char cText in text)
				width += SmallFont.MeasureChar(cText)[0];

			int x = 200; // half of 400
			int xx = x - width / 2;
			int yh = SmallFont.MeasureChar(Text.Phrases.Common.PROCESSING[0])[1];
			int yy = 120 - yh / 2;

			SmallFont.DrawString(ref Display.Buffer, Text.Phrases.Common.PROCESSING, xx, yy, false);

			if (aDisplay)
				Display.Update(Display.Buffer);
		}
	}
}
