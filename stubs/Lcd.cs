// Stand-in for the 400x240 memory LCD: each frame the firmware sends is written as
// screen.png in the device folder. Frame: mode byte, then per line [address][50 bytes][dummy];
// bit 7 is the leftmost pixel, 1 is white. A lone mode byte 0x20 clears the screen.
using System;
using System.IO;
using System.IO.Compression;

namespace StandIn
{
    public static class Lcd
    {
        static readonly byte[] shown = Blank();

        static byte[] Blank()
        {
            var frame = new byte[1 + SpiBus.Height * SpiBus.LineBytes];
            for (int y = 0; y < SpiBus.Height; y++)
                for (int col = 1; col <= 50; col++) frame[SpiBus.Index(col, y)] = 0xFF;
            return frame;
        }

        public static void Frame(byte[] data)
        {
            lock (shown)
            {
                // A frame shorter than the whole screen is dropped unless its first byte has the
                // 0x20 bit, and line addresses in a full frame are copied without being used to
                // place lines, whereas a memory LCD also takes writes of fewer lines at the
                // addresses they give.
                if (data.Length >= shown.Length) Array.Copy(data, shown, shown.Length);
                else if (data.Length > 0 && (data[0] & 0x20) != 0) Array.Copy(Blank(), shown, shown.Length);
                else return;
                WritePng(Path.Combine(Board.Folder, "screen.png"));
                Board.LastActivity = DateTime.UtcNow;
            }
        }

        static void WritePng(string file)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < SpiBus.Height; y++)
            {
                raw.WriteByte(0);
                raw.Write(shown, SpiBus.Index(1, y), 50);
            }
            byte[] pixels = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(pixels, 0, pixels.Length);
            uint a = 1, b = 0;
            foreach (byte p in pixels) { a = (a + p) % 65521; b = (b + a) % 65521; }
            Big(z, b << 16 | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            Big(header, SpiBus.Width); Big(header, SpiBus.Height);
            header.Write(new byte[] { 1, 0, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            string temp = file + ".tmp";
            File.WriteAllBytes(temp, png.ToArray());
            File.Copy(temp, file, true);
            File.Delete(temp);
        }

        static void Big(Stream s, uint v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }

        static void Chunk(Stream png, string type, byte[] data)
        {
            Big(png, (uint)data.Length);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Big(png, ~crc);
        }
    }

    /// <summary>
    /// The spectrometer: counts per pixel = lamp (off: 0) x reflectance (shutter closed: the
    /// internal reference, 1; open: the sample) x a smooth sensor response x integration time (ms),
    /// shifted by 100,000 counts per unit of DAC offset from its mid-scale (0.5), within 0..65535.
    /// </summary>
    public static class Spectrometer
    {
        public static bool ShutterOpen;
        public static double DacOffset;

        public static void Scan(byte[] request, byte[] reply, int integrationMs)
        {
            string[] sample = Board.Input("sample").Split(',');
            bool lamp = Board.Output(Pins.Lamp, false);
            for (int i = 0; i < 256 && reply != null && 4 * i + 3 < reply.Length; i++)
            {
                double reflectance = 1;
                if (ShutterOpen)
                    double.TryParse(sample[Math.Min(i, sample.Length - 1)], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out reflectance);
                double response = 20 + 80 * Math.Sin(Math.PI * (i + 10) / 276.0);
                double light = lamp ? Math.Max(0, reflectance * response * integrationMs) : 0;
                uint counts = (uint)Math.Max(0, Math.Min(65535, light + 100000 * (DacOffset - 0.5)));
                reply[4 * i] = (byte)counts; reply[4 * i + 1] = (byte)(counts >> 8);
                reply[4 * i + 2] = (byte)(counts >> 16); reply[4 * i + 3] = (byte)(counts >> 24);
            }
        }
    }
}
