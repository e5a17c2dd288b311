// Stand-in for a new device's SD card: the folder gets Languages.dat, generated from Debian's
// unifont for printable ASCII, the lookalikes of > and <, and every other character in the
// firmware's string literals, and the built measurement app as DisplayTest.app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace StandIn
{
    public static class Card
    {
        public static string Unifont = "/usr/share/unifont/unifont.hex";

        public static void MakeNew(string folder)
        {
            Directory.CreateDirectory(folder);
            string here = Path.GetDirectoryName(typeof(Card).Assembly.Location);
            string app = Path.Combine(here, "DisplayTest.app");
            if (File.Exists(app)) File.Copy(app, Path.Combine(folder, "DisplayTest.app"), true);
            var chars = new SortedSet<char> { 'ᐳ', 'ᐸ' };
            for (char c = ' '; c <= '~'; c++) chars.Add(c);
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if (!asm.GlobalAssemblyCache && asm != typeof(Card).Assembly)
                    foreach (string s in Literals(asm))
                        foreach (char c in s) if (c > '~') chars.Add(c);
            File.WriteAllBytes(Path.Combine(folder, "Languages.dat"), Languages(chars));
        }

        /// <summary>
        /// The card is FAT, where names ignore case; the firmware opens folders by upper-cased
        /// paths. Each mixed-case folder near the top of the card gets an upper-case name beside it.
        /// </summary>
        public static void AddUpperCaseNames(string folder, int depth)
        {
            if (depth == 0 || !Directory.Exists(folder)) return;
            var names = new HashSet<string>();
            foreach (string entry in Directory.GetFileSystemEntries(folder)) names.Add(Path.GetFileName(entry));
            foreach (var d in new DirectoryInfo(folder).GetDirectories())
            {
                if ((d.Attributes & FileAttributes.ReparsePoint) != 0) continue;
                string upper = Path.Combine(folder, d.Name.ToUpperInvariant());
                if (!names.Contains(d.Name.ToUpperInvariant()))
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ln", "-s \"" + d.Name + "\" \"" + upper + "\"") { UseShellExecute = false }).WaitForExit();
                AddUpperCaseNames(d.FullName, depth - 1);
            }
        }

        /// <summary>The string operands of ldstr in every method of the assembly.</summary>
        static IEnumerable<string> Literals(Assembly asm)
        {
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (Type t in types)
            {
                if (t == null) continue;
                var methods = new List<MethodBase>(t.GetMethods(all));
                methods.AddRange(t.GetConstructors(all));
                foreach (MethodBase m in methods)
                {
                    MethodBody body = null;
                    try { body = m.GetMethodBody(); } catch { }
                    if (body == null) continue;
                    byte[] il = body.GetILAsByteArray();
                    for (int i = 0; i + 4 < il.Length; i++)
                    {
                        if (il[i] != 0x72 || il[i + 4] != 0x70) continue;
                        string s = null;
                        try { s = m.Module.ResolveString(BitConverter.ToInt32(il, i + 1)); } catch { }
                        if (s != null) yield return s;
                    }
                }
            }
        }

        /// <summary>
        /// Records: u16 count, then per char u16 code and 1024 bytes: Tiny glyph at 0, Small at 66,
        /// Large at 230, each [width][height][bitmap rows, high bit first]. Large is doubled.
        /// </summary>
        static byte[] Languages(SortedSet<char> wanted)
        {
            var glyphs = new SortedDictionary<char, bool[,]>();
            foreach (string line in File.ReadLines(Unifont))
            {
                int colon = line.IndexOf(':');
                int code = int.Parse(line.Substring(0, colon), NumberStyles.HexNumber);
                if (code > 0xFFFF || !wanted.Contains((char)code)) continue;
                string hex = line.Substring(colon + 1);
                int width = hex.Length == 32 ? 8 : 16;
                var g = new bool[width, 16];
                int rowDigits = width / 4;
                for (int y = 0; y < 16; y++)
                {
                    int row = int.Parse(hex.Substring(y * rowDigits, rowDigits), NumberStyles.HexNumber);
                    for (int x = 0; x < width; x++) g[x, y] = (row & (1 << (width - 1 - x))) != 0;
                }
                glyphs[(char)code] = g;
            }
            var output = new MemoryStream();
            output.WriteByte((byte)glyphs.Count); output.WriteByte((byte)(glyphs.Count >> 8));
            foreach (var kv in glyphs)
            {
                byte[] record = new byte[1024];
                Put(record, 0, kv.Value, 1);
                Put(record, 66, kv.Value, 1, kv.Key >= '0' && kv.Key <= '9' ? 13 : "/: ".IndexOf(kv.Key) >= 0 ? 6 : 0);
                Put(record, 230, kv.Value, 2);
                output.WriteByte((byte)kv.Key); output.WriteByte((byte)(kv.Key >> 8));
                output.Write(record, 0, record.Length);
            }
            return output.ToArray();
        }

        /// <summary>A width other than 0 centres the glyph in that many columns, as the device's
        /// small digits (13 px) and date separators (6 px) are.</summary>
        static void Put(byte[] record, int at, bool[,] g, int scale, int width = 0)
        {
            int gw = g.GetLength(0), left = width == 0 ? 0 : (width - gw) / 2;
            int w = (width == 0 ? gw : width) * scale, h = 16 * scale;
            record[at] = (byte)w; record[at + 1] = (byte)h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (x / scale - left >= 0 && x / scale - left < gw && g[x / scale - left, y / scale])
                    {
                        int bit = y * w + x;
                        record[at + 2 + bit / 8] |= (byte)(0x80 >> (bit % 8));
                    }
        }
    }
}
