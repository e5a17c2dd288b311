/*
 * Draws a battery gauge and percentage into the buffer from the cached Battery.Capacity, without
 * taking a new reading or updating the display.
 */
using System;
using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public static class TempBattery
	{
		public static void DrawBatteryLevel()
		{
			double capacity = Battery.Capacity;

			Drawing.DrawRectangle(328, 13, 22, 12, false, Drawing.PixelColor.White);
			Drawing.DrawRectangle(330, 15, 18, 8, true, Drawing.PixelColor.Black);
			// Example: capacity 50 gives (int)(1 + 0.17 * 50) = 9, plus 1 is a 10-pixel fill.
			Drawing.DrawRectangle(330, 15, 1 + Math.Max(Math.Min((int)(1 + 0.17 * capacity), 100), 1), 8, true, Drawing.PixelColor.White);
			Drawing.DrawRectangle(350, 15, 2, 8, false, Drawing.PixelColor.White);
			TinyFont.DrawString(ref Display.Buffer, (int)capacity + "%", 362, 12, false);
		}
	}
}
