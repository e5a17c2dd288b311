// Stand-in for the devices on the SPI buses, picked by the current configuration: the NOR flash
// chip, the memory LCD, the spectrometer, and the board's native routines on chip select -1
// (72 draw glyph, 73 draw rectangle, 74 invert lines, 76 board id) that edit the write buffer.
using System;
using Microsoft.SPOT.Hardware;

namespace StandIn
{
    public static class SpiBus
    {
        public const int Width = 400, Height = 240, LineBytes = 52;

        /// <summary>Index of pixel byte col (1..50) of row y in a display frame; col 0 is the line address.</summary>
        public static int Index(int col, int y) { return 1 + y * LineBytes + col; }

        public static void Transfer(SPI.Configuration config, byte[] write, byte[] read, int readOffset)
        {
            if (config == null) return;
            int cs = (int)config.ChipSelect_Port;
            if (cs == Pins.FlashChipSelect) NorFlash(write, read, readOffset);
            else if (cs == Pins.DisplayChipSelect) Lcd.Frame(write);
            else if (cs == -1 && config.SPI_mod == SPI.SPI_module.SPI1 && config.Clock_RateKHz == 76)
                for (int i = 0; i < 4 && i < write.Length; i++) write[i] = (byte)(i % 2 == 0 ? 1 : 0);
            else if (cs == -1 && config.SPI_mod == SPI.SPI_module.SPI1) Spectrometer.Scan(write, read, config.BusyPinTimeout);
            else if (cs == -1 && config.Clock_RateKHz == 72) Glyph(write, read);
            else if (cs == -1 && config.Clock_RateKHz == 73) Rectangle(write, read);
            else if (cs == -1 && config.Clock_RateKHz == 74) InvertLines(write, read);
        }

        static bool writeEnabled;

        static uint Address(byte[] cmd) { return (uint)(cmd[1] << 24 | cmd[2] << 16 | cmd[3] << 8 | cmd[4]); }

        static void NorFlash(byte[] cmd, byte[] read, int readOffset)
        {
            byte[] reply;
            switch (cmd[0])
            {
                case 0x05: reply = new byte[] { 0x05, 0x00 }; break;
                case 0x9F: reply = new byte[] { 0xFF, 0x01, 0x02, 0x20, 0x4D, 0x00, 0x80 }; break;
                case 0x06: writeEnabled = true; return;
                case 0x04: writeEnabled = false; return;
                // Erase and program need write enable and the write-protect pin high.
                case 0xDC: if (writeEnabled && Board.Output(Pins.FlashWrite, false)) Memory.NorErase(Address(cmd)); return;
                case 0x12: if (writeEnabled && Board.Output(Pins.FlashWrite, false)) Memory.NorProgram(Address(cmd), cmd, 5, cmd.Length - 5); return;
                case 0x0C:
                    reply = new byte[6 + (read == null ? 0 : read.Length)];
                    Memory.NorRead(Address(cmd), reply, 6, reply.Length - 6);
                    break;
                default: return;
            }
            if (read == null) return;
            for (int i = 0; i < read.Length && i + readOffset < reply.Length; i++) read[i] = reply[i + readOffset];
        }

        public static void SetPixel(byte[] frame, int x, int y, bool white)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height) return;
            int i = Index(x / 8 + 1, y);
            byte mask = (byte)(0x80 >> (x & 7));
            frame[i] = white ? (byte)(frame[i] | mask) : (byte)(frame[i] & ~mask);
        }

        static bool IsWhite(byte[] frame, int x, int y) { return (frame[Index(x / 8 + 1, y)] & (0x80 >> (x & 7))) != 0; }

        /// <summary>
        /// Params [invert][x lo][x hi][y lo][y hi][w][h] then the bitmap, row by row, high bit first;
        /// set bits are ink. Invert set draws black ink on white, as the firmware writes on its
        /// white screens (ClearScreenBuffer(false)); clear draws white on black.
        /// </summary>
        static void Glyph(byte[] frame, byte[] p)
        {
            bool invert = p[0] != 0;
            int x0 = p[1] | p[2] << 8, y0 = p[3] | p[4] << 8, w = p[5], h = p[6];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int bit = y * w + x;
                    bool ink = 7 + bit / 8 < p.Length && (p[7 + bit / 8] & (0x80 >> (bit % 8))) != 0;
                    SetPixel(frame, x0 + x, y0 + y, ink != invert);
                }
        }

        /// <summary>Params [invert][black][fill][x][y][w][h], 16-bit values high byte first.</summary>
        static void Rectangle(byte[] frame, byte[] p)
        {
            bool invert = p[0] != 0, black = p[1] != 0, fill = p[2] != 0;
            int x0 = p[3] << 8 | p[4], y0 = p[5] << 8 | p[6], w = p[7] << 8 | p[8], h = p[9] << 8 | p[10];
            w = Math.Min(w, Width - x0); h = Math.Min(h, Height - y0);
            for (int y = y0; y < y0 + h; y++)
                for (int x = x0; x < x0 + w; x++)
                {
                    if (!fill && x != x0 && x != x0 + w - 1 && y != y0 && y != y0 + h - 1) continue;
                    SetPixel(frame, x, y, invert ? !IsWhite(frame, x, y) : !black);
                }
        }

        /// <summary>Params [first lo][first hi][count lo][count hi].</summary>
        static void InvertLines(byte[] frame, byte[] p)
        {
            int first = p[0] | p[1] << 8, count = p[2] | p[3] << 8;
            for (int y = Math.Max(0, first); y < Math.Min(Height, first + count); y++)
                for (int col = 1; col <= 50; col++) frame[Index(col, y)] ^= 0xFF;
        }
    }
}
