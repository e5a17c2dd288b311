/*
 * Draws the countdown screen shown between repeated measurements: fixed abort instructions, a line
 * naming the upcoming measurement out of the total, and the remaining seconds in large font, then
 * sends the buffer to the display.
 */
using System;

using Core.Hardware;
using Core.Utils;
using Microsoft.SPOT;
using Debug = Microsoft.SPOT.Debug;

namespace Core.Screens
{
	public class PromptBetweenMeasurements
	{
		public static void Draw(string aSecondsRemaining, string aTotalMeasurements, string aMeasurementsRemaining)
		{
			Drawing.ClearScreenBuffer(true);

            SmallFont.DrawString(ref Display.Buffer, "Press and hold the Down button to", 10, 10, false);
			SmallFont.DrawString(ref Display.Buffer, "abort the next measurement.", 10, 40, false);

			// The caller's aMeasurementsRemaining is printed as the measurement number, so "3" and
			// "5" give "Measurement 3 of 5 will occur in...".
			SmallFont.DrawString(ref Display.Buffer, "Measurement " + aMeasurementsRemaining + " of " + aTotalMeasurements + " will occur in...", 10, 110, false);
			LargeFont.DrawString(ref Display.Buffer, aSecondsRemaining, 10, 150, false);
            Debug.GC(false);
			Display.Update(Display.Buffer);
		}
	}
}
