using System;
using Microsoft.SPOT;

namespace Core.Utils
{
    /// <summary>
    /// This class is for println() commands when printing to the display
    /// </summary>
    public static class TinyFont
    {
        /// <summary>
        /// Draws a string straight to the display's buffer
        /// </summary>
        /// <param name="aValue">Value to print to the display's buffer</param>
        /// <param name="aX">X position to print at</param>
        /// <param name="aY">Y position to print at</param>
        /// <param name="aInvert">Controls if the pixels are invert from black to white or left the same</param>
        public static void DrawString(string aValue, int aX, int aY, bool aInvert)
        {
            // The degree sign is replaced with the ordinal indicator before drawing, since that is
            // the glyph the tiny font supplies for degrees.
            aValue = StringUtils.Replace(aValue, "°", "º");

            DrawString(ref Hardware.Display.Buffer, aValue, aX, aY, aInvert);
        }

        /// <summary>
        /// Draws a string straight to the display's buffer
        /// </summary>
        /// <param name="aValue">Value to print to the display's buffer</param>
        /// <param name="aX">X position to print at</param>
        /// <param name="aY">Y position to print at</param>
        /// <param name="aInvert">Controls if the pixels are invert from black to white or left the same</param>
        /// <param name="aAlignRight">Specifies if the aX position needs to be adjusted to compensate for the length and right align the string</param>
        public static void DrawString(string aValue, int aX, int aY, bool aInvert, bool aAlignRight)
        {
            aValue = StringUtils.Replace(aValue, "°", "º");

            if (aAlignRight)
            {
                int size;
                size = FontUtils.MeasureString(FontUtils.FontSize.Tiny, aValue);
                // Right alignment moves the start position left by the measured width in tiny-font
                // pixels. For example, with aX at 100 and a width of 24, drawing starts at 100 −
                // 24 = 76.
                aX = aX - size;
            }
            DrawString(aValue, aX, aY, aInvert);
        }

        public static void DrawString(ref byte[] aBytes, string aValue, int aX, int aY)
        {
            DrawString(ref aBytes, aValue, aX, aY, true);
        }

        /// <summary>
        /// Draws a string straight to aBytes
        /// </summary>
        /// <param name="aBytes">Byte array to draw the value to</param>
        /// <param name="aValue">Value to print to aBytes</param>
        /// <param name="aX">X position to write to</param>
        /// <param name="aY">Y position to write to</param>
        /// <param name="aInvert">Controls if the pixels are invert from black to white or left the same</param>
        public static void DrawString(ref byte[] aBytes, string aValue, int aX, int aY, bool aInvert)
        {
            aValue = StringUtils.Replace(aValue, "°", "º");
            // The text is rendered into any supplied byte buffer using the tiny font stored in
            // flash, so the caller decides which buffer receives the pixels.
            FontUtils.DrawFromFlash(FontUtils.FontSize.Tiny, ref aBytes, aValue, aX, aY, aInvert);
        }
    }
}
