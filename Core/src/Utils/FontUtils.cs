/*
 * Draws and measures text with glyphs kept in flash memory. For each character, a 16-bit index is
 * read from internal flash at the character code times 2. That index times 1024, added to the base
 * 2304000, locates the glyph record in external flash. The record holds width and height at a
 * position that depends on the font size, followed by the glyph bitmap. DrawFromFlash packs these
 * with the position and invert flag into a command sent with the display buffer through
 * Environment.SPI. The string overload advances x by each glyph's width and ends the fast page
 * reads with ExternalFlash.ReadPageFastDeinit.
 */
using System;
using System.Text;
using Core.Hardware;
using Microsoft.SPOT.Hardware;

namespace Core.Utils {
    public static class FontUtils {
        
        public enum FontSize {
        	Tiny,
        	Small,
        	Large
        }
        
        /// <summary>
        /// currentChar and charIndex are static loop state for the string overload of
        /// DrawFromFlash.
        /// </summary>
        private static char currentChar;
        /// <summary>
        /// Puts the shared SPI object into this class's configuration, creating it on first use,
        /// since DrawingUtils switches it to other configurations.
        /// </summary>
        private static void InitSPI() {
            if (Environment.SPI == null) {
                Environment.SPI = new SPI(spiConfig);
            } else if (Environment.SPI.Config != spiConfig) {
                Environment.SPI.Config = spiConfig;
            }
        }

        private static SPI.Configuration spiConfig = new SPI.Configuration((Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), true, 0, 0, false, true, 72, Microsoft.SPOT.Hardware.SPI.SPI_module.SPI2, (Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), false, 0, 0);

        public static void DrawFromFlash(FontSize aSize, string aValue, int aX, int aY) {
            DrawFromFlash(aSize, ref Display.Buffer, aValue, aX, aY, false);
        }
        public static void DrawFromFlash(FontSize aSize, string aValue, int aX, int aY, bool aInvert) {
            DrawFromFlash(aSize, ref Display.Buffer, aValue, aX, aY, aInvert);
        }
        
        private static int charIndex = 0;
        /// <summary>
        /// If the last character is in the Hebrew block (U+0591 to U+05F4), the string is drawn
        /// from its last character to its first, so it reads right to left while x still grows. Any
        /// exception, such as "Invalid character" thrown for a glyph, ends the string early and is
        /// swallowed after the fast read is closed.
        /// </summary>
        public static void DrawFromFlash(FontSize aSize, ref byte[] aBytes, string aValue, int aX, int aY, bool aInvert) {
            try {
                if (aValue.Length > 0 && aValue[aValue.Length - 1] >= 0x0591 && aValue[aValue.Length - 1] <= 0x05F4) {
                    charIndex = aValue.Length - 1;
                    while (charIndex > -1) {
                        currentChar = aValue[charIndex];
                        aX += DrawFromFlash(aSize, ref aBytes, currentChar, aX, aY, aInvert);
                        charIndex--;
                    }
                } else {
                    charIndex=0;
                    while (charIndex<aValue.Length) {
                        currentChar = aValue[charIndex];
                        aX += DrawFromFlash(aSize, ref aBytes, currentChar, aX, aY, aInvert);
                        charIndex++;
                    }
                }
                ExternalFlash.ReadPageFastDeinit();
            } catch {
                ExternalFlash.ReadPageFastDeinit();
            }   
        }
        
        /// <summary>
        /// Removes four characters, trims and appends "..." until the text fits. After the first
        /// pass the four removed include the dots, so each further pass drops one real character:
        /// "abcdefgh" becomes "abcd..." and then "abc...". Strings shorter than four characters
        /// come back unchanged even if too wide.
        /// </summary>
        public static string AddEllipseToEndOfString(FontSize aFontSize, string aString, int aMaxLength) {
            if (MeasureString(aFontSize, aString) <= aMaxLength) {
                return aString;
            } else {
                if (aString.Length < 4) {
                    return aString;
                }
                aString = aString.Substring(0, aString.Length - 4).Trim() + "...";
                while (MeasureString(aFontSize, aString) > aMaxLength) {
                    aString = aString.Substring(0, aString.Length - 4).Trim() + "...";
                }
                return aString;
            }
        }
        
        /// <summary>
        /// Drops leading characters one at a time behind a "..." prefix until the text fits;
        /// "abcdef" tries "...bcdef", then "...cdef", and so on. Once the index reaches the end of
        /// the string, the result is empty.
        /// </summary>
        public static string AddEllipseToBeginningOfString(FontSize aFontSize, string aString, int aMaxLength) {
            if (MeasureString(aFontSize, aString) <= aMaxLength) {
                return aString;
            }
            string aResult = "";
            aResult = "..." + aString.Substring(1);
            int i = 2;
            while (MeasureString(aFontSize, aResult) > aMaxLength) {
                aResult = "..." + aString.Substring(i, aString.Length - i);
                i+=1;
                if (i == aString.Length) {
                    aResult = "";
                }
            }
            return aResult;
        }
        
        /// <summary>
        /// Sums the glyph widths from MeasureChar, giving the width in pixels.
        /// </summary>
        public static int MeasureString(FontSize aFontSize, string aString) {
            int width = 0;
            for (int i = 0; i < aString.Length; i++) {
                width += MeasureChar(aFontSize, aString[i])[0];
            }
            return width;
        }
        /// <summary>
        /// Returns { width, height } from the glyph header, read with ExternalFlash.ReadPage at
        /// bytes 230–231, 66–67 or 0–1 of the page for Large, Small or Tiny. An unknown size gives
        /// { -1, -1 }. '&lt;' and '&gt;' are measured with the same substitute glyphs DrawFromFlash
        /// uses.
        /// </summary>
        public static int[] MeasureChar(FontSize aFontSize, char c) {
            if (c == '>') {
                c = 'ᐳ';
            } else if (c == '<') {
                c = 'ᐸ';
            }

            byte[] aHeader = fontDataBufferTiny; //use a random buffer with enough space

            InternalFlash.Read(shortBuffer, (uint)c * 2, 0, shortBuffer.Length);
            uint fontDataOffset = BitUtils.ToUShort(shortBuffer) * (uint)1024;

            uint offset = 2304000u;
            if (aFontSize == FontSize.Large) {
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPage(offset + fontDataOffset);
                return new int[] {
                ExternalFlash.ReadPageBuffer[230],
                ExternalFlash.ReadPageBuffer[231]
                }; //width,height
            } else if (aFontSize == FontSize.Small) {
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPage(offset + fontDataOffset);
                return new int[] {
                ExternalFlash.ReadPageBuffer[66],
                ExternalFlash.ReadPageBuffer[67]
                }; //width,height
            } else if (aFontSize == FontSize.Tiny) {
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPage(offset + fontDataOffset);
                return new int[] {
                ExternalFlash.ReadPageBuffer[0],
                ExternalFlash.ReadPageBuffer[1]
                }; //width,height
            }

            return new int[] {
        -1,
        -1
        };
        }
        private static byte[] shortBuffer= new byte[2];

        /// <summary>
        /// These buffers are reused scratch copies of one glyph record per size: width, height,
        /// then bitmap.
        /// </summary>
        private static byte[] fontDataBufferLarge = new byte[(8 * 99) + 2];
        private static byte[] fontDataBufferSmall = new byte[164];
        private static byte[] fontDataBufferTiny= new byte[(2 * 32) + 2];
        /// <summary>
        /// Replaces '&gt;' and '&lt;' with the glyphs for U+1433 and U+1438, draws the glyph, and
        /// returns its width so callers can advance x.
        /// </summary>
        public static int DrawFromFlash(FontSize aFontSize, ref byte[] aBytes, char c, int aX, int aY, bool aInvert) {
            if (c == '>') {
                c = 'ᐳ';
            } else if (c == '<') {
                c = 'ᐸ';
            }
            byte[] aHeader=fontDataBufferTiny; //use a random buffer with enough space

            InternalFlash.Read(shortBuffer, (uint)c * 2, 0, shortBuffer.Length);
            uint fontDataOffset = BitUtils.ToUShort(shortBuffer) * (uint)1024;

            uint offset = 2304000u;
            if (aFontSize == FontSize.Large) { 
                aHeader = fontDataBufferLarge;
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPageFast(offset + fontDataOffset);
                // A Large record spans two reads: 282 bytes from offset 230 of the first page,
                // followed by the page 512 bytes further on.
                Array.Copy(ExternalFlash.ReadPageBuffer, 230, aHeader, 0, 282);
                ExternalFlash.ReadPageFast(offset + fontDataOffset + 512);
                Array.Copy(ExternalFlash.ReadPageBuffer, 0, aHeader, 282, ExternalFlash.ReadPageBuffer.Length);
            }else if (aFontSize == FontSize.Small) {
                aHeader = fontDataBufferSmall;
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPageFast(offset + fontDataOffset);
                Array.Copy(ExternalFlash.ReadPageBuffer, 66, aHeader, 0, 164);
            }else if (aFontSize == FontSize.Tiny) {
                aHeader = fontDataBufferTiny;
                // calculate address of font header. default offset + (character * 1024)
                ExternalFlash.ReadPageFast(offset + fontDataOffset);
                Array.Copy(ExternalFlash.ReadPageBuffer, 0, aHeader, 0, 66);
            }

            // The division is integer, so Round has no effect; bytes = (w * h + 7) / 8, e.g. 10x12
            // gives 15.
            int byteLength = (int)System.Math.Round((double)((aHeader[1] * aHeader[0] + 7) / 8));

            // Each size's limit is checked against the bitmap length before the bitmap is copied
            // out of its header buffer.
            if (aFontSize == FontSize.Large) {
                if (byteLength > 794) {
                    throw new Exception("Invalid character");
                }
            } else if (aFontSize == FontSize.Small) {
                if (byteLength > 164) {
                    throw new Exception("Invalid character");
                }
            } else if (aFontSize == FontSize.Tiny) {
                if (byteLength > 66) {
                    throw new Exception("Invalid character");
                }
            }

            // The command is seven header bytes (invert flag, x and y low byte first, width,
            // height) followed by the bitmap. For example, x 300 gives 0x2C, 0x01, the reverse of
            // DrawRectangle's byte order.
            byte[] command = new byte[byteLength + 7];
            Array.Copy(aHeader, 2, command, 7, byteLength);

            command[0] = (byte)(aInvert ? 0xFF : 0x00);
            tempShortBytes = BitUtils.GetBytes((ushort)aX);
            command[1] = (byte)tempShortBytes[0]; //XLow
            command[2] = (byte)tempShortBytes[1]; //XHigh
            tempShortBytes = BitUtils.GetBytes((ushort)aY);
            command[3] = (byte)tempShortBytes[0]; //YLow
            command[4] = (byte)tempShortBytes[1]; //YHigh
            command[5] = (byte)aHeader[0]; //width
            command[6] = (byte)aHeader[1]; //height

            // Switches to spiConfig before the transfer because a rectangle drawn in between may
            // have changed the shared configuration.
            InitSPI();
            Environment.SPI.WriteRead(aBytes, command);
            
            return aHeader[0];
        }
        private static byte[] tempShortBytes = new byte[2];
    }
}
