/*
 * Draws the third and last progress screen: the buffer is cleared, the calculating message is
 * written, all three step boxes are filled, the status text and battery gauge are added, and the
 * buffer is optionally pushed.
 */
using System;

using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public static class Step3
	{
		/// <summary>
		/// Three boxes show all steps reached; the message is fixed here.
		/// </summary>
		public static void Draw(bool aUpdateDisplay, string aStatusTitle, string aStatusText)
		{
			string mMessage = Text.Phrases.Common.CALCULATING_RESULTS + "...";

			Drawing.ClearScreenBuffer(true);

			SmallFont.DrawString(ref Display.Buffer, mMessage, 10, 205, false);
			Drawing.DrawRectangle(7, 140, 125, 54, true, Drawing.PixelColor.White);
			Drawing.DrawRectangle(137, 140, 125, 54, true, Drawing.PixelColor.White);
			// Boxes are 125 wide with 5-pixel gaps: 7 + 125 + 5 = 137 and 137 + 125 + 5 = 267, so
			// the last ends at 392.
			Drawing.DrawRectangle(267, 140, 125, 54, true, Drawing.PixelColor.White);

			TinyFont.DrawString(ref Display.Buffer, aStatusTitle, 10, 10, false);
			SmallFont.DrawString(ref Display.Buffer, aStatusText, 10, 25, false);
			TempBattery.DrawBatteryLevel();

			// When this is false, the caller can add more to the buffer before showing it.
			if (aUpdateDisplay)
                Display.Update(Display.Buffer);
        }
	}
}
