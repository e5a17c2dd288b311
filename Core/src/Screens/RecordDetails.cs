/*
 * Draws a record's details: seven labels in a left column, each value on the same row just after
 * its label, then sends the buffer to the display.
 */
using System;

using Core.Hardware;
using Core.Utils;

namespace Core.Screens
{
	public class RecordDetails
	{
		public static void Draw(string aName, string aModel, DateTime aCreated, int aSize, float aLatitude, float aLongitude, int aIntegrationOpen, int aIntegrationClosed)
		{
			Drawing.ClearScreenBuffer(false);

			SmallFont.DrawString(ref Display.Buffer, "Name:", 10, 10, true);
			SmallFont.DrawString(ref Display.Buffer, "Model:", 10, 40, true);
			SmallFont.DrawString(ref Display.Buffer, "Created:", 10, 70, true);
			SmallFont.DrawString(ref Display.Buffer, "Size:", 10, 100, true);
			SmallFont.DrawString(ref Display.Buffer, "Integration Open:", 10, 130, true);
			SmallFont.DrawString(ref Display.Buffer, "Integration Closed:", 10, 160, true);
			SmallFont.DrawString(ref Display.Buffer, "Location:", 10, 190, true);

			// Each value's x position is fixed per row to sit after its label, so a longer label
			// needs its value moved too.
			SmallFont.DrawString(ref Display.Buffer, aName, 82, 10, true);
			SmallFont.DrawString(ref Display.Buffer, aModel, 83, 40, true);
			SmallFont.DrawString(ref Display.Buffer, aCreated.ToString("MM/dd/yyyy HH:mm:ss"), 102, 70, true);
			SmallFont.DrawString(ref Display.Buffer, aSize.ToString("D") + " bytes", 65, 100, true);
			// Integration times arrive in tenths of a millisecond, so 125 is shown as "12.5 ms".
			SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(aIntegrationOpen / 10.0, 1) + " ms", 187, 130, true);
			SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(aIntegrationClosed / 10.0, 1) + " ms", 205, 160, true);
			// Latitude and longitude are printed to five decimal places, separated by a comma.
			SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(aLatitude, 5) + ", " + Utils.StringUtils.Format(aLongitude, 5), 105, 190, true);

			Display.Update(Display.Buffer);
		}
    }
}
