/*
 * Drawing into the byte buffer Display.Buffer, plus rectangle and line-inversion commands sent
 * over SPI. ClearScreenBuffer fills the buffer from one of two blank-screen images in SRAM, and
 * SetPixel edits single bits in it. DrawRectangle, InvertLines and Test1 each switch the shared
 * Environment.SPI to their own configuration through InitSPI, then pass Display.Buffer and a
 * parameter array to one SPI WriteRead. The scratch fields and the 11-byte parameter array are
 * static, so every call shares them.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Hardware;
using GHI.OSHW.Hardware.LowLevel;

namespace Core.Utils
{
    public class Drawing
    {
        /// <summary>
        /// Static working values for SetPixel. They are overwritten on each call and hold no state
        /// that matters between calls.
        /// </summary>
        private static int screenBit = 0;
        private static int screenByte = 0;
        private static byte tempSetPixelByte = 0;

        public static void ClearScreenBuffer()
        {
            ClearScreenBuffer(false);
        }

        /// <summary>
        /// Fills the buffer byte by byte with 255 for white or 0 for black.
        /// </summary>
        public static void ClearScreenBufferSlow(Boolean aBlackBackground)
        {
            byte aColor = 255; //White
            if (aBlackBackground)
            {
                aColor = 000; //Black
            }
            // The loop starts at index 1, so byte 0 keeps its previous value.
            for (int i = 1; i < Display.Buffer.Length; i++)
            {
                Display.Buffer[i] = aColor;
            }
            // This runs after the fill, so whatever FixLineAddresses writes into the buffer is not
            // overwritten by the fill colour.
            Display.FixLineAddresses();
        }

        public static void ClearScreenBuffer(Boolean aInvert)
        {
            // The old buffer is dropped and collected before the new 12882-byte array is
            // allocated, so the two never need memory at the same time.
            if (Display.Buffer == null || Display.Buffer.Length != 12882)
            {
                Debug.GC(true);
                Display.Buffer = null;
                Debug.GC(true);
                Display.Buffer = new byte[12882];
            }

            // Copies a whole blank screen from SRAM in one read instead of looping like
            // ClearScreenBufferSlow.
            if (aInvert)
            {
                AddressSpace.Read((uint)SRAM.MemoryMap.Blank_Screen_Inverted, Display.Buffer, 0, 12882);
            }
            else
            {
                AddressSpace.Read((uint)SRAM.MemoryMap.Blank_Screen_Normal, Display.Buffer, 0, 12882);
            }
        }

        public static void SetPixel(int aX, int aY, bool aFill, PixelColor aPixelColor)
        {
            // Each buffer byte holds 8 pixels, and the leftmost pixel is the most significant bit.
            // For aX = 10 this passes byte column 2 (10/8 + 1), and the mask is 1 << (7 - 2) =
            // 0x20.
            screenByte = Display.GetScreenBufferIndex((aX / 8) + 1, aY);
            screenBit = aX & 7;

            tempSetPixelByte = Display.Buffer[screenByte];

            // A set bit is white and a cleared bit is black.
            if (aPixelColor == PixelColor.White)
            {
                Display.Buffer[screenByte] = (byte)(tempSetPixelByte | (1 << (7 - (screenBit & 7))));
            }
            else if (aPixelColor == PixelColor.Black)
            {
                Display.Buffer[screenByte] = (byte)(tempSetPixelByte & ~(1 << (7 - (screenBit & 7))));
            }
            else if (aPixelColor == PixelColor.Invert)
            {
                // Reads the current bit and writes its opposite.
                Boolean aIsWhite = (Display.Buffer[screenByte] & (1 << (7 - (screenBit & 7)))) != 0;
                if (aIsWhite)
                {
                    Display.Buffer[screenByte] = (byte)(tempSetPixelByte & ~(1 << (7 - (screenBit & 7))));
                }
                else
                {
                    Display.Buffer[screenByte] = (byte)(tempSetPixelByte | (1 << (7 - (screenBit & 7))));
                }
            }
        }

        public enum PixelColor
        {
            Invert,
            Black,
            White,
        }

        /// <summary>
        /// Draws a 7-pixel-wide track at the right edge with a thumb of height 240 / aCount.
        /// </summary>
        public static void DrawVerticalScrollbar(float aCount, float aNumber, bool aInverted)
        {
            const int screenHeight = 240;
            const int screenWidth = 399;
            float aSize = ((float)screenHeight / aCount);
            // For aCount = 4 and aNumber = 1, aSize is 60 and aPos is 180, so the thumb covers the
            // bottom quarter. At aNumber = 4, aPos is 0, so a larger aNumber moves the thumb up.
            int aPos = (int)((screenHeight - ((float)aNumber * aSize)));
            const int columnWidth = 7;
            int aEdgeX = screenWidth - (columnWidth + 1);
            // Inverted swaps every colour: the divider lines at x 391 and 392, the track from x
            // 393, and the thumb.
            if (aInverted)
            {
                DrawRectangle(aEdgeX + 1, 0, 1, screenHeight - 1, true, PixelColor.White);
                DrawRectangle(aEdgeX, 0, 1, screenHeight - 1, true, PixelColor.Black);
                DrawRectangle(aEdgeX + 2, 0, columnWidth, screenHeight - 1, true, PixelColor.White);
                DrawRectangle(aEdgeX + 2, aPos, columnWidth, (int)aSize, true, PixelColor.Black);
            }
            else
            {
                DrawRectangle(aEdgeX + 1, 0, 1, screenHeight - 1, true, PixelColor.Black);
                DrawRectangle(aEdgeX, 0, 1, screenHeight - 1, true, PixelColor.White);
                DrawRectangle(aEdgeX + 2, 0, columnWidth, screenHeight - 1, true, PixelColor.Black);
                DrawRectangle(aEdgeX + 2, aPos, columnWidth, (int)aSize, true, PixelColor.White);
            }
        }
        public static void DrawVerticalScrollbar(float aCount, float aNumber)
        {
            DrawVerticalScrollbar(aCount, aNumber, false);
        }

        /// <summary>
        /// The three configurations differ only in the clock-rate argument and use no chip-select
        /// pin.
        /// </summary>
        private static SPI.Configuration spiConfig1 = new Microsoft.SPOT.Hardware.SPI.Configuration(Cpu.Pin.GPIO_NONE, true, 0, 0, false, true, 73, SPI.SPI_module.SPI2, Cpu.Pin.GPIO_NONE, false, 0, 0);
        private static SPI.Configuration spiConfig2 = new Microsoft.SPOT.Hardware.SPI.Configuration(Cpu.Pin.GPIO_NONE, true, 0, 0, false, true, 75, SPI.SPI_module.SPI2, Cpu.Pin.GPIO_NONE, false, 0, 0);
        private static SPI.Configuration spiConfig3 = new Microsoft.SPOT.Hardware.SPI.Configuration(Cpu.Pin.GPIO_NONE, true, 0, 0, false, true, 74, SPI.SPI_module.SPI2, Cpu.Pin.GPIO_NONE, false, 0, 0);

        /// <summary>
        /// Only the origin is clamped to the screen; the width and height are sent as given.
        /// </summary>
        public static void DrawRectangle(int aX, int aY, int aWidth, int aHeight, Boolean aFill, PixelColor aPixelColor)
        {
            if (aX < 0)
            {
                aX = 0;
            }
            else if (aX > Display.WIDTH - 1)
            {
                aX = Display.WIDTH - 1;
            }
            if (aY < 0)
            {
                aY = 0;
            }
            else if (aY > Display.HEIGHT - 1)
            {
                aY = Display.HEIGHT - 1;
            }

            
            // Each flag is 255 or 0. White sends both colour flags as 0.
            aInvertBlackFillXYWidthHeight[0] = (byte)(aPixelColor == PixelColor.Invert ? 255 : 0);
            aInvertBlackFillXYWidthHeight[1] = (byte)(aPixelColor == PixelColor.Black ? 255 : 0);
            aInvertBlackFillXYWidthHeight[2] = (byte)(aFill ? 255 : 0);

            // The two bytes from BitUtils.GetBytes are stored with index 1 first, unlike in
            // InvertLines.
            tempByte = BitUtils.GetBytes((ushort)aX);
            aInvertBlackFillXYWidthHeight[3] = tempByte[1];
            aInvertBlackFillXYWidthHeight[4] = tempByte[0];

            tempByte = BitUtils.GetBytes((ushort)aY);
            aInvertBlackFillXYWidthHeight[5] = tempByte[1];
            aInvertBlackFillXYWidthHeight[6] = tempByte[0];

            tempByte = BitUtils.GetBytes((ushort)aWidth);
            aInvertBlackFillXYWidthHeight[7] = tempByte[1];
            aInvertBlackFillXYWidthHeight[8] = tempByte[0];

            tempByte = BitUtils.GetBytes((ushort)aHeight);
            aInvertBlackFillXYWidthHeight[9] = tempByte[1];
            aInvertBlackFillXYWidthHeight[10] = tempByte[0];

            InitSPI(spiConfig1);
            Environment.SPI.WriteRead(Display.Buffer, aInvertBlackFillXYWidthHeight);//Write the invert/black data
        }

        public static void Test1()
        {
            InitSPI(spiConfig2);
            Environment.SPI.WriteRead(Display.Buffer, Display.Buffer);
        }

        /// <summary>
        /// Writes only the first four parameter bytes, so bytes 4 to 10 still hold values from the
        /// last DrawRectangle.
        /// </summary>
        public static void InvertLines(int aFirstLine, int aLines)
        {
            tempByte = BitUtils.GetBytes((ushort)aFirstLine);
            aInvertBlackFillXYWidthHeight[0] = tempByte[0];
            aInvertBlackFillXYWidthHeight[1] = tempByte[1];

            tempByte = BitUtils.GetBytes((ushort)aLines);
            aInvertBlackFillXYWidthHeight[2] = tempByte[0];
            aInvertBlackFillXYWidthHeight[3] = tempByte[1];

            InitSPI(spiConfig3);
            Environment.SPI.WriteRead(Display.Buffer, aInvertBlackFillXYWidthHeight);
        }

        /// <summary>
        /// Creates the shared SPI object on first use. After that it reassigns Config only when a
        /// different configuration instance is requested.
        /// </summary>
        private static void InitSPI(SPI.Configuration aConfig)
        {
            if (Environment.SPI == null)
            {
                Environment.SPI = new SPI(aConfig);
            }
            else if (Environment.SPI.Config != aConfig)
            {
                Environment.SPI.Config = aConfig;
            }
        }
        private static byte[] tempByte = new byte[2];

        /// <summary>
        /// A single parameter array reused by DrawRectangle and InvertLines.
        /// </summary>
        private static byte[] aInvertBlackFillXYWidthHeight = new byte[11];
    }
}
