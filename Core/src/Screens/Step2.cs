/*
 * Draws the processing-stage screen: status title and text, the battery gauge, a bottom message
 * and two white boxes side by side. The display is refreshed only when aUpdateDisplay is true.
 */
using System;

using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public static class Step2
	{
		public static void Draw(bool aUpdateDisplay, string aStatusTitle, string aStatusText)
		{
			Draw(aUpdateDisplay, aStatusTitle, aStatusText, Text.Phrases.Common.PROCESSING_MEASUREMENT + "...");
		}

		public static void Draw(bool aUpdateDisplay, string aStatusTitle, string aStatusText, string aMessage)
		{
			Drawing.ClearScreenBuffer(true);

			SmallFont.DrawString(ref Display.Buffer, aMessage, 10, 205, false);
			Drawing.DrawRectangle(7, 140, 125, 54, true, Drawing.PixelColor.White);
			// The second box starts at x 137, 5 pixels right of the first box's right edge at 132.
			Drawing.DrawRectangle(137, 140, 125, 54, true, Drawing.PixelColor.White);

			TinyFont.DrawString(ref Display.Buffer, aStatusTitle, 10, 10, false);
			SmallFont.DrawString(ref Display.Buffer, aStatusText, 10, 25, false);
			TempBattery.DrawBatteryLevel();

			if (aUpdateDisplay)
                Display.Update(Display.Buffer);
        }
    }
}
