/*
 * Draws and measures text in the large font, turning "°" into "º" before the text reaches
 * FontUtils. Overloads without a buffer draw into Display.Buffer, and right alignment moves the
 * start left by the measured width. Every draw ends in FontUtils.DrawFromFlash.
 */
namespace Core.Utils
{
    using Core.Hardware;

    /// <remarks/>
    public static class LargeFont
    {
        public static int[] MeasureChar(char aChar)
        {
            // Character code 176 is swapped for 'º' so that measuring matches what DrawString
            // renders.
            if (aChar == 176)
            {
                aChar = 'º';
            }

            return FontUtils.MeasureChar(FontUtils.FontSize.Large, aChar);
        }

        /// <remarks/>
        public static void DrawString(string aValue, int aX, int aY, bool aInvert)
        {
            aValue = StringUtils.Replace(aValue, "°", "º");

            DrawString(ref Display.Buffer, aValue, aX, aY, aInvert);
        }

        public static void DrawString(
            string aValue, int aX, int aY, bool aInvert, bool aAlignRight)
        {
            aValue = StringUtils.Replace(aValue, "°", "º");

            if (aAlignRight)
            {
                int strWidth = FontUtils.MeasureString(
                    FontUtils.FontSize.Large, aValue);

                // aX arrives as the right edge and leaves as the left edge; e.g. aX 120 with a
                // width of 40 starts the text at 80.
                aX -= strWidth;
            }

            DrawString(aValue, aX, aY, aInvert);
        }

        public static void DrawString(ref byte[] aBytes, string aValue, int aX, int aY)
        {
            // This overload always passes true for aInvert.
            DrawString(ref aBytes, aValue, aX, aY, true);
        }

        public static void DrawString(
            ref byte[] aBytes, string aValue, int aX, int aY, bool aInvert)
        {
            aValue = StringUtils.Replace(aValue, "°", "º");

            FontUtils.DrawFromFlash(
                FontUtils.FontSize.Large, ref aBytes, aValue, aX, aY, aInvert);
        }
    }
}
