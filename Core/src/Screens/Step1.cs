/*
 * Draws the measurement-collection screen: status title and text at top, the battery gauge, one
 * white box on the left and a progress message at the bottom. The display is refreshed only when
 * aUpdateDisplay is true.
 */
using System;

using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public static class Step1
	{
		public static void Draw(bool aUpdateDisplay, string aStatusTitle, string aStatusText)
		{
			// The default progress message is the collecting phrase followed by "...".
			Draw(aUpdateDisplay, aStatusTitle, aStatusText, Text.Phrases.Common.COLLECTING_MEASUREMENT + "...");
		}

		public static void Draw(bool aUpdateDisplay, string aStatusTitle, string aStatusText, string aProgressMessage)
		{
			Drawing.ClearScreenBuffer(true);

			Drawing.DrawRectangle(7, 140, 125, 54, true, Drawing.PixelColor.White);
            SmallFont.DrawString(ref Display.Buffer, aProgressMessage, 10, 205, false);

			TinyFont.DrawString(ref Display.Buffer, aStatusTitle, 10, 10, false);
			SmallFont.DrawString(ref Display.Buffer, aStatusText, 10, 25, false);
			TempBattery.DrawBatteryLevel();

			if (aUpdateDisplay)
                Display.Update(Display.Buffer);
        }
    }
}
