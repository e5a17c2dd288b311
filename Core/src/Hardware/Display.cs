using System.Threading;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
    /// <summary>
    /// The 400x240 memory LCD on SPI2. Buffer holds one whole frame as the LCD takes it: a mode
    /// byte, then per line the line address, 50 pixel bytes (bit 7 is the leftmost pixel, a set bit
    /// is white) and a dummy byte, then a trailer. The board's drawing routines edit it in place.
    /// </summary>
    public static class Display
    {
        public const int WIDTH = 400;
        public const int HEIGHT = 240;
        public static int Height = HEIGHT;

        private const int LINE_BYTES = 52;
        private const byte MODE_WRITE = 0x80;
        private const byte MODE_CLEAR = 0x20;

        public static bool SaveToDisk = false;

        public static byte[] Buffer;

        private static OutputPort displayOn = null;
        private static SPI.Configuration spiConfig = null;

        static Display()
        {
            Buffer = new byte[12882];
            FixLineAddresses();
        }

        /// <summary>
        /// Column 0 is the line address byte; columns 1 to 50 are the pixel bytes of row aY.
        /// </summary>
        public static int GetScreenBufferIndex(int aColumn, int aY)
        {
            return 1 + aY * LINE_BYTES + aColumn;
        }

        public static void FixLineAddresses()
        {
            Buffer[0] = MODE_WRITE;
            for (int y = 0; y < HEIGHT; y++)
            {
                Buffer[GetScreenBufferIndex(0, y)] = (byte)(y + 1);
                Buffer[GetScreenBufferIndex(51, y)] = 0;
            }
        }

        public static void InitSPI()
        {
            if (spiConfig == null)
            {
                spiConfig = new SPI.Configuration(MCU.Pins.DISPLAY_CHIP_SELECT, true, 0, 0, false, true, 1000, SPI.SPI_module.SPI2, Cpu.Pin.GPIO_NONE, false, 0, 0);
            }
            if (Environment.SPI == null)
            {
                Environment.SPI = new SPI(spiConfig);
            }
            else if (Environment.SPI.Config != spiConfig)
            {
                Environment.SPI.Config = spiConfig;
            }
        }

        public static void On()
        {
            if (displayOn == null)
                displayOn = new OutputPort(MCU.Pins.DISPLAY_ON, true);
            displayOn.Write(true);
            InitSPI();
        }

        public static void Off()
        {
            if (displayOn != null)
                displayOn.Write(false);
        }

        /// <summary>
        /// Blanks the panel with the clear command; the buffer is left as it is.
        /// </summary>
        public static void Clear()
        {
            InitSPI();
            Environment.SPI.Write(new byte[] { MODE_CLEAR, 0 });
        }

        public static void Update()
        {
            Update(Buffer);
        }

        public static void Update(byte[] aBuffer)
        {
            InitSPI();
            Environment.SPI.Write(aBuffer);
        }

        /// <summary>
        /// Shows every pixel byte as aFill without changing the buffer.
        /// </summary>
        public static void Update(byte aFill)
        {
            byte[] frame = (byte[])Buffer.Clone();
            for (int y = 0; y < HEIGHT; y++)
                for (int column = 1; column <= 50; column++)
                    frame[GetScreenBufferIndex(column, y)] = aFill;
            Update(frame);
        }

        /// <summary>
        /// Inverts aLines lines from aFirstLine and shows the result.
        /// </summary>
        public static void Invert(int aFirstLine, int aLines)
        {
            Utils.Drawing.InvertLines(aFirstLine, aLines);
            Update();
        }

        /// <summary>
        /// Moves the lines from aFirstLine down to aBottomMargin lines above the bottom up by
        /// aLines, or down when aLines is negative; the lines left behind keep their old contents.
        /// </summary>
        public static void ShiftBufferBlock(ref byte[] aBuffer, int aFirstLine, int aLines, int aBottomMargin)
        {
            for (int n = aFirstLine; n < HEIGHT - aBottomMargin; n++)
            {
                // Moving down starts at the bottom, so no line is overwritten before it is copied.
                int y = aLines < 0 ? HEIGHT - aBottomMargin - 1 - (n - aFirstLine) : n;
                if (y - aLines >= 0 && y - aLines < HEIGHT)
                    System.Array.Copy(aBuffer, GetScreenBufferIndex(1, y), aBuffer, GetScreenBufferIndex(1, y - aLines), 50);
            }
        }
    }
}
