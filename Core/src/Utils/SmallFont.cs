/*
 * Measures and draws text in the small font, swapping the degree sign '°' for 'º' before measuring
 * or drawing. Every DrawString overload ends in FontUtils.DrawFromFlash, drawing either into the
 * display buffer or into a caller's byte array.
 */
using System;

namespace Core.Utils {
    public static class SmallFont {
        public static int[] MeasureChar(char aChar) {
            if (aChar == '°') {
                aChar = 'º';
            }

            return FontUtils.MeasureChar(FontUtils.FontSize.Small, aChar);
        }

        public static void DrawString(string aValue, int aX, int aY, bool aInvert) {
            aValue = StringUtils.Replace(aValue, "°", "º");
            SmallFont.DrawString(ref Hardware.Display.Buffer, aValue, aX, aY, aInvert);
        }

        public static void DrawString(string aValue, int aX, int aY, bool aInvert, bool aAlignRight) {
            aValue = StringUtils.Replace(aValue, "°", "º");
            if (aAlignRight == true) {
                // Here aX is the right edge: with aX 100 and a measured width of 30, drawing
                // starts at x 70.
                int length = FontUtils.MeasureString(FontUtils.FontSize.Small, aValue);
                aX -= length;
            }

            SmallFont.DrawString(aValue, aX, aY, aInvert);
        }

        public static void DrawString(ref byte[] aBytes, string aValue, int aX, int aY) {
            // Without an invert flag this overload passes true.
            DrawString(ref aBytes, aValue, aX, aY, true);
        }

        public static void DrawString(ref byte[] aBytes, string aValue, int aX, int aY, bool aInvert) {
            aValue = StringUtils.Replace(aValue, "°", "º");
            FontUtils.DrawFromFlash(FontUtils.FontSize.Small, ref aBytes, aValue, aX, aY, aInvert);
        }
    }
}
