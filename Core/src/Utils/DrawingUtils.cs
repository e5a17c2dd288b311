/*
 * Draws into the shared monochrome screen buffer Display.Buffer, either by setting bits directly
 * or by passing the buffer with a small command array to Environment.SPI.WriteRead. Rectangles and
 * inverted lines take the SPI path, as does everything built from them: the scrollbar, the battery
 * gauge and the progress bar. Before each transfer InitSPI gives the shared SPI object the
 * configuration for that operation, since FontUtils switches the same object to its own
 * configuration. ClearScreenBuffer resets the buffer from a blank image held in SRAM and
 * reallocates it when its size is not 12882 bytes. The command array and several scratch values
 * are static and reused on every call.
 */
using System;
using System.Text;
using Core.Hardware;
using GHI.OSHW.Hardware;
using GHI.OSHW.Hardware.LowLevel;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Utils {
    public class DrawingUtils{
        
        /// <summary>
        /// screenByte and screenBit hold the buffer index and the bit within that byte computed by
        /// the latest SetPixel call.
        /// </summary>
        private static int screenBit = 0;
        private static int screenByte = 0;
        	// pixels are always filled from left to right. 
        // first pixel is at a byte mask 10000000, second bit is 01000000 etc
        // therefore: pixel 0 = byte 0 filled with 1 bit from left = 10000000
        // pixel 8 = byte 1 filled with 1 bit from left = 10000000
        // pixel 14 = byte 1 filled with 6 bits from left = 11111100
        public enum PixelColor {
            Invert = 0,
            Black = 1, 
            White = 2,
        }
        private static byte tempSetPixelByte = 0;
        /// <summary>
        /// The column byte is aX / 8, passed one higher to Display.GetScreenBufferIndex, and the
        /// bit is counted from the most significant end. For example, aX = 14 gives column 1, bit 6
        /// and mask 1 &lt;&lt; 1 = 0x02. White sets the bit, Black clears it and Invert flips it;
        /// aFill is not read.
        /// </summary>
        public static void SetPixel(int aX, int aY, bool aFill, PixelColor aPixelColor){
            screenByte = Display.GetScreenBufferIndex((aX / 8) + 1, aY);

            screenBit = aX & 0x07;
            tempSetPixelByte = Display.Buffer[screenByte];
            if (aPixelColor == PixelColor.White) {
                Display.Buffer[screenByte] = (byte)(tempSetPixelByte | (1 << (7-                                                                       (screenBit & 0x07))));
            }else if (aPixelColor == PixelColor.Black) {
                Display.Buffer[screenByte] = (byte)(tempSetPixelByte & ~(1 << (7-                                                                          (screenBit & 0x07))));
            } else if (aPixelColor == PixelColor.Invert) {
                // Reads the current bit to decide which way to flip it.
                bool isWhite = ((Display.Buffer[screenByte] & (1 << (7 - (screenBit & 0x07)))) != 0);
                if (isWhite) {
                    Display.Buffer[screenByte] = (byte)(tempSetPixelByte & ~(1 << (7-                                                                          (screenBit & 0x07))));
                } else {
                    Display.Buffer[screenByte] = (byte)(tempSetPixelByte |   (1 << (7-                                                                      (screenBit & 0x07))));
                }

            }
        }
        public static void DrawVerticalScrollbar(float aCount, float aNumber) {
            DrawVerticalScrollbar(aCount, aNumber, false);
        }
        /// <summary>
        /// Divides the 240-pixel track so each of aCount items gets 240 / aCount pixels, and places
        /// the thumb measured up from the bottom. For example, aCount 4 and aNumber 1 give a
        /// 60-pixel thumb at y 180. aInverted swaps black and white for the divider, the track and
        /// the thumb.
        /// </summary>
        public static void DrawVerticalScrollbar(float aCount, float aNumber, bool aInverted) {
            float height = (240f / aCount);
                        int y = (int)(240f - (aNumber * height));
            if (aInverted) {
                // Columns 391 and 392 form a two-pixel divider of opposite colours, and columns
                // 393 to 399 form the track.
                DrawingUtils.DrawRectangle(392, 0, 1, 239, true, DrawingUtils.PixelColor.White);
                DrawingUtils.DrawRectangle(391, 0, 1, 239, true, DrawingUtils.PixelColor.Black);
                DrawingUtils.DrawRectangle(393, 0, 7, 239, true, DrawingUtils.PixelColor.White);
                DrawingUtils.DrawRectangle(393, y, 7, (int)height, true, DrawingUtils.PixelColor.Black);
            }else{
                DrawingUtils.DrawRectangle(392, 0, 1, 239, true, DrawingUtils.PixelColor.Black);
                DrawingUtils.DrawRectangle(391, 0, 1, 239, true, DrawingUtils.PixelColor.White);
                DrawingUtils.DrawRectangle(393, 0, 7, 239, true, DrawingUtils.PixelColor.Black);
                DrawingUtils.DrawRectangle(393, y, 7, (int)height, true, DrawingUtils.PixelColor.White);
            }
        }
        private static byte[] tempByte = new byte[2];
        private static byte[] aInvertBlackFillXYWidthHeight = new byte[11];
        private static Microsoft.SPOT.Hardware.SPI.Configuration spiConfig1 = new Microsoft.SPOT.Hardware.SPI.Configuration((Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), true, 0, 0, false, true, 73, Microsoft.SPOT.Hardware.SPI.SPI_module.SPI2, (Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), false, 0, 0);
        /// <summary>
        /// Only the origin is clamped to the 400 x 240 screen (x 0 to 399, y 0 to 239); width and
        /// height are sent unchanged.
        /// </summary>
        public static void DrawRectangle(int aX, int aY, int aWidth, int aHeight, bool aFill, PixelColor aPixelColor) {
            if (aX < 0) {
                aX = 0;
            } else if (aX > 399) {
                aX = 399;
            }
            if (aY < 0) {
                aY = 0;
            } else if (aY > 239) {
                aY = 239;
            }
			
            //initalise coordinates for write memory command
            aInvertBlackFillXYWidthHeight[0] = (byte)(aPixelColor == PixelColor.Invert ? 0xFF : 0x00); // InvertBlack
            aInvertBlackFillXYWidthHeight[1] = (byte)(aPixelColor == PixelColor.Black ? 0xFF : 0x00); // FillBlack
            aInvertBlackFillXYWidthHeight[2] = (byte)(aFill ? 0xFF : 0x00); // FillWhite
            // GetBytes is little-endian, so index 1 is the high byte and each coordinate is stored
            // high byte first; for example, aX 300 (0x012C) gives 0x01, 0x2C.
            tempByte = BitUtils.GetBytes((ushort)aX);
            aInvertBlackFillXYWidthHeight[3] = (byte)tempByte[1]; //XHigh
            aInvertBlackFillXYWidthHeight[4] = (byte)tempByte[0]; //XLow
            tempByte = BitUtils.GetBytes((ushort)aY);
            aInvertBlackFillXYWidthHeight[5] = (byte)tempByte[1]; //YHigh
            aInvertBlackFillXYWidthHeight[6] = (byte)tempByte[0]; //YLow
            tempByte = BitUtils.GetBytes((ushort)aWidth);
            aInvertBlackFillXYWidthHeight[7] = (byte)tempByte[1]; //WHigh
            aInvertBlackFillXYWidthHeight[8] = (byte)tempByte[0]; //WLow
            tempByte = BitUtils.GetBytes((ushort)aHeight);
            aInvertBlackFillXYWidthHeight[9] = (byte)tempByte[1]; //HHigh
            aInvertBlackFillXYWidthHeight[10] = (byte)tempByte[0]; //HLow
			
            // Selects spiConfig1 before the transfer because the same SPI object may have been
            // left with another configuration.
            InitSPI(spiConfig1);
            Environment.SPI.WriteRead(Display.Buffer, aInvertBlackFillXYWidthHeight);
        }
        
        /// <summary>
        /// Holds the ticks of the last Battery.Update call; 0 means no update has happened yet.
        /// </summary>
        private static long lastBatteryCheck = 0;
        /// <summary>
        /// When aUpdateBattery is set, Battery.Update runs if no check is recorded or more than one
        /// whole minute has passed; otherwise the cached Capacity is used.
        /// </summary>
        public static void DrawBattery(bool aUpdateBattery) {
            double Percentage;
            if (aUpdateBattery) {
                // The tick difference uses integer division, so 90 seconds gives 1 and reuses
                // Capacity, while 120 seconds gives 2 and triggers an update.
                if (lastBatteryCheck == 0 || (DateTime.Now.Ticks - lastBatteryCheck) / TimeSpan.TicksPerMinute > 1) {
                    Percentage = Battery.Update();
                    lastBatteryCheck = DateTime.Now.Ticks;
                } else {
                    Percentage = Battery.Capacity;
                }
            } else {
                Percentage = Battery.Capacity;
            }
            DrawingUtils.DrawRectangle(325, 6, 22, 12, false, DrawingUtils.PixelColor.White);
            DrawingUtils.DrawRectangle(325, 6, 22, 12, false, DrawingUtils.PixelColor.White);
            DrawingUtils.DrawRectangle(327, 8, 18, 8, true, DrawingUtils.PixelColor.Black);
            int MaxWidth = 18; //max battery width is 18 pixels
            int MinWidth = 1; //min battery width is 1 pixel
            // Maps 0 to 100 percent onto 1 to 18 pixels and adds 1. For example, 50 percent gives
            // 1 + 17 / 100 * 50 = 9.5, truncated to 9, plus 1 for 10 pixels.
            int Width = 1 + System.Math.Max(System.Math.Min((int)(MinWidth + ((float)MaxWidth - MinWidth) / 100f * Percentage), 100), 1); //calculate the correct filled width
            DrawingUtils.DrawRectangle(327, 8, Width, 8, true, DrawingUtils.PixelColor.White);
            DrawingUtils.DrawRectangle(327 + 20, 8, 2, 8, false, DrawingUtils.PixelColor.White); //draw the positive terminal
            // The clamp affects only the printed number; the bar width was already computed from
            // the unclamped value.
            if (Percentage >= 100) {
                Percentage = 99; // so it is not bigger than the capacity of the digits
            }
            TinyFont.DrawString(ref Display.Buffer, ((int)Percentage).ToString() + "%", 355, 5, false); //draw the percentage
        }

        
        /// <summary>
        /// Fills the first four bytes of the shared command array with the first line and the line
        /// count, each low byte first, and sends it under spiConfig3.
        /// </summary>
        public static void InvertLines(int aFirstLine, int aLines){
            tempByte = BitUtils.GetBytes((ushort)aFirstLine);
            aInvertBlackFillXYWidthHeight[0] = (byte)tempByte[0];
            aInvertBlackFillXYWidthHeight[1] = (byte)tempByte[1];
            tempByte = BitUtils.GetBytes((ushort)aLines);
            aInvertBlackFillXYWidthHeight[2] = (byte)tempByte[0];
            aInvertBlackFillXYWidthHeight[3] = (byte)tempByte[1];
			
            InitSPI(spiConfig3);
            Environment.SPI.WriteRead(Display.Buffer, aInvertBlackFillXYWidthHeight);
        }
        
        /// <summary>
        /// Fills aWidth * aProgress pixels, kept between 1 and aWidth. With width 100, progress
        /// 0.37 gives 37, progress 0 gives 1 and progress 1.5 gives 100.
        /// </summary>
        public static void DrawProgressRect(int aX, int aY, int aWidth, int aHeight, float aProgress, DrawingUtils.PixelColor aColor) {
            DrawRectangle(aX, aY, (int)System.Math.Max(1, System.Math.Min((double)aWidth, (double)(aWidth * aProgress))), aHeight, true, aColor);
        }
        /// <summary>
        /// Differs from spiConfig1 in one constructor value; InitSPI swaps it in for InvertLines.
        /// </summary>
        private static Microsoft.SPOT.Hardware.SPI.Configuration spiConfig3 = new Microsoft.SPOT.Hardware.SPI.Configuration((Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), true, 0, 0, false, true, 74, Microsoft.SPOT.Hardware.SPI.SPI_module.SPI2, (Microsoft.SPOT.Hardware.Cpu.Pin)unchecked ((int)0xFFFFFFFF), false, 0, 0);
        /// <summary>
        /// Creates the shared Environment.SPI on first use; later calls replace its Config only
        /// when it refers to a different configuration object.
        /// </summary>
        private static void InitSPI(SPI.Configuration aConfig) {
            if (Environment.SPI == null) {
                Environment.SPI = new SPI(aConfig);
            }else{
                if (Environment.SPI.Config != aConfig) {
                    Environment.SPI.Config = aConfig;
                }
            }
        }
        public static void ClearScreenBuffer() {
            ClearScreenBuffer(false);
        }
        /// <summary>
        /// Leaves byte 0 untouched and fills the rest with 0xFF, or 0x00 for a black background,
        /// before Display.FixLineAddresses runs.
        /// </summary>
        public static void ClearScreenBufferSlow(bool aBlackBackground) {
            Byte aByte = 0xFF;
            if (aBlackBackground) {
                aByte = 0x00;
            }
            for (int i = 1; i < Display.Buffer.Length; i++) {
                Display.Buffer[i] = aByte;
            }
            Display.FixLineAddresses();
        }
        public static void ClearScreenBuffer(bool aInvert) {
            // Garbage-collects before dropping the old buffer and again after it, so the memory is
            // reclaimed before a new 12882-byte array is allocated.
            if (Display.Buffer==null || Display.Buffer.Length!=12882) {
                Debug.GC(true);
                Display.Buffer = null;
                Debug.GC(true);
                Display.Buffer = new byte[12882];
            }
            // Copies a prepared blank screen, normal or inverted, from SRAM over the whole buffer
            // instead of filling it byte by byte as ClearScreenBufferSlow does.
            if (aInvert) {
                AddressSpace.Read((uint)SRAM.MemoryMap.Blank_Screen_Inverted, Display.Buffer, 0, 12882);
            } else {
                AddressSpace.Read((uint)SRAM.MemoryMap.Blank_Screen_Normal, Display.Buffer, 0, 12882);
            }
        }
    }
}
