/*
 * Draws a GPS status page from the current GPS readings. It picks the label set for the configured
 * language and measures each label in the small font. It then clears the buffer, writes seven
 * labels at x 10 in rows 30 pixels apart, writes each live value 5 pixels right of its label, and
 * pushes the buffer to the display. The offset fields carry those label widths, and every Draw
 * overwrites them before reading them.
 */
using System;

using Core.Hardware;
using Core.Text.Menus.Setup.GPSReceiver;
using Core.Utils;

namespace Core.Screens
{
	public class GPSStatus
	{
		/// <summary>
		/// Label widths in pixels; each value is drawn at its width + 5, so a 60-pixel label puts
		/// its value at x 65.
		/// </summary>
		private int offsetLATITUDE;
		private int offsetLONGITUDE;
		private int offsetSATELLITES_IN_VIEW;
		private int offsetACCURACY;
		private int offsetFIX_AQUIRED;
		private int offsetUPDATED;
		private int offsetCURRENT;

		/// <summary>
		/// Offsets are measured on every draw so the values line up right after labels of any
		/// length in the chosen language.
		/// </summary>
		public void Draw()
		{
			// A language other than the four listed leaves this null and the measuring below
			// throws.
			AbstractBaseClass language = null;

			if (OldSettings.Language == Text.Phrases.Language.ENGLISH)
				language = new English();
			else if (OldSettings.Language == Text.Phrases.Language.PORTUGUESE)
				language = new Portuguese();
			else if (OldSettings.Language == Text.Phrases.Language.CHINESE)
				language = new Chinese();
			else if (OldSettings.Language == Text.Phrases.Language.SPANISH)
				language = new Spanish();

			offsetLATITUDE = FontUtils.MeasureString(FontUtils.FontSize.Small, language.LATITUDE);
            offsetLONGITUDE = FontUtils.MeasureString(FontUtils.FontSize.Small, language.LONGITUDE);
			offsetSATELLITES_IN_VIEW = FontUtils.MeasureString(FontUtils.FontSize.Small, language.SATELLITES_IN_VIEW);
			offsetACCURACY = FontUtils.MeasureString(FontUtils.FontSize.Small, language.ACCURACY);
			offsetFIX_AQUIRED = FontUtils.MeasureString(FontUtils.FontSize.Small, language.FIX_AQUIRED);
			offsetUPDATED = FontUtils.MeasureString(FontUtils.FontSize.Small, language.UPDATED);
			offsetCURRENT = FontUtils.MeasureString(FontUtils.FontSize.Small, language.CURRENT);

            // The whole page is rebuilt each call, so clearing here stops values from the previous
            // draw showing through.
            Drawing.ClearScreenBuffer();

            /* Static text */
            SmallFont.DrawString(ref Display.Buffer, language.LATITUDE, 10, 10, true);
            // Rows step by 30 pixels (10, 40, 70 … 190), and the value calls below reuse the same
            // y for each row.
            SmallFont.DrawString(ref Display.Buffer, language.LONGITUDE, 10, 40, true);
            SmallFont.DrawString(ref Display.Buffer, language.SATELLITES_IN_VIEW, 10, 70, true);
            SmallFont.DrawString(ref Display.Buffer, language.ACCURACY, 10, 100, true);
            SmallFont.DrawString(ref Display.Buffer, language.FIX_AQUIRED, 10, 130, true);
            SmallFont.DrawString(ref Display.Buffer, language.UPDATED, 10, 160, true);
            SmallFont.DrawString(ref Display.Buffer, language.CURRENT, 10, 190, true);

            /* Dynamic text */
            try
            {
                SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(GPS.Latitude, 5), offsetLATITUDE + 5, 10, true);
                SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(GPS.Longitude, 5), offsetLONGITUDE + 5, 40, true);
                SmallFont.DrawString(ref Display.Buffer, GPS.Satellites.ToString(), offsetSATELLITES_IN_VIEW + 5, 70, true);
                // One flag fills two rows: the fix row at y 130 and the accuracy row at y 100
                // above it.
                if (GPS.Fix)
                {
                    SmallFont.DrawString(ref Display.Buffer, Text.Phrases.Common.YES, offsetFIX_AQUIRED + 5, 130, true);
                    // Accuracy is shown as HDOP with three decimals only when there is a fix.
                    SmallFont.DrawString(ref Display.Buffer, Utils.StringUtils.Format(GPS.FixQuality, 3) + " HDOP", offsetACCURACY + 5, 100, true);
                }
                else
                {
                    SmallFont.DrawString(ref Display.Buffer, Text.Phrases.Common.NO, offsetFIX_AQUIRED + 5, 130, true);
                    SmallFont.DrawString(ref Display.Buffer, "N/A", offsetACCURACY + 5, 100, true);
                }

                // LastUpdated is taken as ticks.
                SmallFont.DrawString(ref Display.Buffer, new DateTime(GPS.LastUpdated).ToString(), offsetUPDATED + 5, 160, true);
                // The device clock is printed under the last-update time so the two can be
                // compared to judge how old the reading is.
                SmallFont.DrawString(ref Display.Buffer, DateTime.Now.ToString(), offsetCURRENT + 5, 190, true);
            }
            catch { } // suppress, we tried

            // This call sits outside the try, so the screen refreshes even when a value throws,
            // showing the labels and whatever values were drawn before the failure.
            Display.Update(Display.Buffer);
		}
	}
}
