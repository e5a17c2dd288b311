/*
 * Keeps device settings as parallel key and value string arrays in memory, with two ways to store
 * them. Write adds or replaces a pair, and Read returns a stored value or adds the default; typed
 * overloads turn bools, numbers and arrays into that text and back, clamping numbers to a range
 * and joining arrays with tabs. Save packs the pairs into a length-prefixed block behind a header
 * and writes it page by page to external flash; Load reads such a block back, or rebuilds the
 * pairs from an older layout through OldSettings. Apply pushes the pairs into the hardware and
 * SetFromMemory copies hardware state back, so the usual order is Load then Apply, and later
 * SetFromMemory then Save. ReadFromSDCard and WriteToSDCard instead keep one text file per key and
 * never touch the arrays.
 */
using Microsoft.SPOT;
using System;
using System.IO;

namespace Core.Utils
{
    /// <summary>
    /// All state and every working member is static, so every caller shares one set of Keys and
    /// Values; the public constructor builds an object that holds nothing.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The file path is Environment.SettingsFolder with the key and ".txt" appended directly,
        /// so the file lands inside that folder only if the folder string ends in a path separator.
        /// The value is stored as its raw UTF-8 bytes with no terminator. The string overload of
        /// ReadFromSDCard decodes it back.
        /// </summary>
        public static void WriteToSDCard(string aKey, string aValue)
        {
            // Collects garbage before and after the write, and flushes the card so the file is on
            // disk before returning.
            Debug.GC(true);

            // The folder is created on first use, so a write never fails for lack of it;
            // File.WriteAllBytes then replaces any earlier file for the same key.
            if (!Directory.Exists(Environment.SettingsFolder))
            {
                Directory.CreateDirectory(Environment.SettingsFolder);
            }

            byte[] b;

            b = System.Text.Encoding.UTF8.GetBytes(aValue);

            File.WriteAllBytes((Environment.SettingsFolder + aKey + ".txt"), b);

            // Dropping the only reference to the byte buffer lets the collection that follows
            // reclaim it.
            b = null;

            Debug.GC(true);

            Hardware.SDCard.Flush();

            Debug.GC(true);
        }

        /// <summary>
        /// Same path and encoding as the string overload, but without the collections and the SD
        /// card flush. The text comes from float.ToString, and ReadFromSDCard(string, float) parses
        /// it back with double.TryParse.
        /// </summary>
        public static void WriteToSDCard(string aKey, float aValue)
        {
            if (!Directory.Exists(Environment.SettingsFolder))
            {
                Directory.CreateDirectory(Environment.SettingsFolder);
            }

            byte[] b = System.Text.Encoding.UTF8.GetBytes(aValue.ToString());

            File.WriteAllBytes((Environment.SettingsFolder + aKey + ".txt"), b);
        }

        /// <summary>
        /// The result is aDefaultValue when the file is missing, when reading or decoding throws
        /// (the catch swallows it), or when the text does not parse. No range check is applied,
        /// unlike the in-memory Read(string, float, float, float).
        /// </summary>
        public static float ReadFromSDCard(string aKey, float aDefaultValue)
        {
            float value = aDefaultValue;

            try
            {
                Debug.GC(true);

                if (File.Exists(Environment.SettingsFolder + aKey + ".txt"))
                {
                    byte[] b = File.ReadAllBytes(Environment.SettingsFolder + aKey + ".txt");

                    if (b != null)
                    {
                        // The file's bytes are decoded as UTF-8 into characters and wrapped in a
                        // new string.
                        string s = new String(System.Text.Encoding.UTF8.GetChars(b));

                        if (s != null)
                        {
                            double d = 0.0d;

                            // A value that fails to parse leaves aDefaultValue.
                            if (double.TryParse(s, out d))
                                value = (float)d;
                        }

                        b = null;
                    }

                    Debug.GC(true);
                }
            }
            catch
            {
                Debug.GC(true);
            }

            return value;
        }

        /// <summary>
        /// The result is aDefaultValue only when the file is missing or an exception is caught. An
        /// empty file is still found and yields an empty string, because decoding zero bytes gives
        /// an empty character array.
        /// </summary>
        public static string ReadFromSDCard(string aKey, string aDefaultValue)
        {
            string value = aDefaultValue;

            try
            {
                Debug.GC(true);

                if (File.Exists(Environment.SettingsFolder + aKey + ".txt"))
                {
                    byte[] b = File.ReadAllBytes(Environment.SettingsFolder + aKey + ".txt");

                    if (b != null)
                    {
                        // The whole file content is the value, with no trimming, so a trailing
                        // newline in the file stays in the returned string.
                        value = new String(System.Text.Encoding.UTF8.GetChars(b));

                        if (value == null)
                        {
                            value = aDefaultValue;
                        }

                        b = null;
                    }

                    Debug.GC(true);
                }
            }
            catch
            {
                Debug.GC(true);
            }

            return value;
        }

        /// <summary>
        /// The constructor does nothing, because every member is static.
        /// </summary>
        public Settings()
        {

        }

        private static bool HasOldSettings(uint aAddress)
        {
            // Only the first page at the base address is read; the header sits in its first six
            // bytes.
            uint address = GetPageAddress(0, aAddress);
            // The page must hold at least six bytes, otherwise the indexing below throws.
            byte[] b = Hardware.ExternalFlash.ReadPage(address);
            // header is the first six bytes, set to 0..5
            return (b[0] == 0 && b[1] == 1 && b[2] == 2 && b[3] == 3 && b[4] == 4 && b[5] == 5);
        }

        /// <summary>
        /// Matches the reversed header that Save writes, which tells a current-format block apart
        /// from the older one checked by HasOldSettings.
        /// </summary>
        private static bool HasNewSettings(uint aAddress)
        {
            uint address = GetPageAddress(0, aAddress);
            byte[] b = Hardware.ExternalFlash.ReadPage(address);
            // header is the first six bytes, set to 5..0
            return (b[0] == 5 && b[1] == 4 && b[2] == 3 && b[3] == 2 && b[4] == 1 && b[5] == 0);
        }

        private static uint GetPageAddress(int aPage, uint aBaseAddress)
        {
            // Pages are 512 bytes apart, so page 2 at base 262144 is 263168.
            return (uint)((uint)aBaseAddress + (aPage * 512));
        }

        /// <summary>
        /// Base flash address for the user block; Save() and Load() with no argument use it.
        /// </summary>
        static uint DefaultAddress = 0;
        /// <summary>
        /// Factory defaults live in their own block, so saving user settings at address 0 leaves
        /// them alone.
        /// </summary>
        static uint FactoryDefaultsAddress = 262144;

        /// <summary>
        /// Keys and Values are parallel: Values[i] belongs to Keys[i], and the two always have the
        /// same length. Both start empty, and Save and Load replace them with new arrays rather
        /// than editing them.
        /// </summary>
        public static string[] Keys = new string[0];
        public static string[] Values = new string[0];

        /// <summary>
        /// The default travels as text into the string Read, which stores it if the key is absent,
        /// and is then parsed like stored text. For example, Apply asks for
        /// Device.GPS.TimeZoneOffset with range -12..14: stored "20" gives 14, and a missing key
        /// stores "-8" and returns -8.
        /// </summary>
        public static float Read(string aKey, float aDefaultValue, float aMin, float aMax)
        {
            float value = 0;

            try
            {
                // The stored text is parsed and clamped to aMin..aMax; a parse failure yields
                // aDefaultValue, which is not clamped.
                value = (float)double.Parse(Read(aKey, aDefaultValue.ToString(), int.MaxValue));

                if (value < aMin)
                {
                    value = aMin;
                }
                else if (value > aMax)
                {
                    value = aMax;
                }
            }
            catch
            {
                value = aDefaultValue;
            }

            return value;
        }

        /// <summary>
        /// The text is parsed as a double and cast to int before clamping, so the fraction is cut
        /// toward zero: stored "2.7" gives 2, and "5" with range 0..3, as Apply uses for the
        /// backlight, gives 3. Text that does not parse returns aDefaultValue without clamping.
        /// </summary>
        public static int Read(string aKey, int aDefaultValue, int aMin, int aMax)
        {
            int value = 0;

            try
            {
                value = (int)double.Parse(Read(aKey, aDefaultValue.ToString(), int.MaxValue));

                if (value < aMin)
                {
                    value = aMin;
                }
                else if (value > aMax)
                {
                    value = aMax;
                }
            }
            catch
            {
                value = aDefaultValue;
            }

            return value;
        }

        /// <summary>
        /// The default is stored through bool.ToString, so a missing key is saved as "True" or
        /// "False". Because both sides are upper-cased, that form and the lowercase "true" written
        /// by Write(string, bool) both read back as true.
        /// </summary>
        public static bool Read(string aKey, bool aDefaultValue)
        {
            bool value = false;

            try
            {
                // Comparison ignores case, so any text other than "true" reads as false.
                value = bool.TrueString.ToUpper().Equals(Read(aKey, aDefaultValue.ToString(), int.MaxValue).ToUpper());
            }
            catch
            {
                value = aDefaultValue;
            }

            return value;
        }

        // length is the max # of characters to return
        public static string Read(string aKey, string aDefaultValue, int aMaxLength)
        {
            // A missing key is added with its default, so later Save calls store the default too.
            int x = Array.IndexOf(Keys, aKey);

            // Both early paths return the caller's default unchanged, and the default is not cut
            // to aMaxLength.
            if (x == -1)
            {
                Write(aKey, aDefaultValue);

                return aDefaultValue;
            }

            // The limit counts characters of the stored string; a value no longer than aMaxLength
            // is returned as it stands.
            if (Values[x].Length > aMaxLength)
            {
                // Truncation is stored back into Values, so a later Save keeps the shortened
                // value.
                Values[x] = Values[x].Substring(0, aMaxLength);
            }

            return Values[x];
        }

        /// <summary>
        /// Joins the flags as "true" and "false" separated by tabs, for example {true, false}
        /// becomes "true\tfalse"; an empty array stores an empty string. Read(string, bool[])
        /// splits it back.
        /// </summary>
        public static void Write(string aKey, bool[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += (aValues[i] ? "true" : "false");

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            Write(aKey, s);
        }

        /// <summary>
        /// Joins the numbers' decimal text with tabs, so {1, 20, 3} becomes "1\t20\t3";
        /// Read(string, int[]) splits it and parses each piece.
        /// </summary>
        public static void Write(string aKey, int[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += aValues[i].ToString();

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            Write(aKey, s);
        }

        /// <summary>
        /// The elements are joined as they are, so an element that itself contains a tab comes back
        /// from Read(string, string[]) as two elements.
        /// </summary>
        public static void Write(string aKey, string[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += aValues[i];

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            Write(aKey, s);
        }


        /// <summary>
        /// Same tab-joined text as the in-memory Write(string, bool[]), stored as that key's file
        /// through the string overload of WriteToSDCard.
        /// </summary>
        public static void WriteToSDCard(string aKey, bool[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += (aValues[i] ? "true" : "false");

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            WriteToSDCard(aKey, s);
        }

        /// <summary>
        /// Same tab-joined text as Write(string, int[]), stored in the key's file.
        /// </summary>
        public static void WriteToSDCard(string aKey, int[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += aValues[i].ToString();

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            WriteToSDCard(aKey, s);
        }

        /// <summary>
        /// Same tab-joined text as Write(string, string[]), stored in the key's file.
        /// </summary>
        public static void WriteToSDCard(string aKey, string[] aValues)
        {
            string s = "";

            for (int i = 0; i < aValues.Length; i++)
            {
                s += aValues[i];

                if (i != aValues.Length - 1)
                {
                    s += "\t";
                }
            }

            WriteToSDCard(aKey, s);
        }

        /// <summary>
        /// The defaults are joined into the same text a write would produce, so a missing file runs
        /// through the same split and parse as a real one. Any exception returns the caller's own
        /// aDefaultValues array. An empty default array gives the text "", which splits into one
        /// empty entry, so the result is {false} rather than an empty array.
        /// </summary>
        public static bool[] ReadFromSDCard(string aKey, bool[] aDefaultValues)
        {
            string s = "";
            bool[] values = new bool[0];

            for (int j = 0; j < aDefaultValues.Length; j++)
            {
                s += (aDefaultValues[j] ? "true" : "false");

                if (j != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                string t = ReadFromSDCard(aKey, s);

                // Trim strips the trailing tab that the join adds, so a stored list does not gain
                // an empty last entry.
                string[] a = t.Trim().Split(new char[] { '\t' });

                values = new bool[a.Length];

                for (int i = 0; i < a.Length; i++)
                {
                    // Each entry is compared ignoring case, so anything other than some casing of
                    // "true" becomes false.
                    values[i] = bool.TrueString.ToUpper().Equals(a[i].ToUpper());
                }
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// One entry that int.Parse rejects makes the whole result aDefaultValues; no partial array
        /// is returned. With empty defaults and no file, the single empty entry fails to parse, so
        /// the empty default array comes back.
        /// </summary>
        public static int[] ReadFromSDCard(string aKey, int[] aDefaultValues)
        {
            string s = "";
            int[] values = new int[0];

            for (int i = 0; i < aDefaultValues.Length; i++)
            {
                s += aDefaultValues[i].ToString();

                if (i != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                string t = ReadFromSDCard(aKey, s);
                // Only tabs are trimmed here, so spaces remain and are handed to int.Parse.
                string[] a = t.Trim('\t').Split(new char[] { '\t' });

                values = new int[a.Length];

                for (int i = 0; i < a.Length; i++)
                {
                    values[i] = int.Parse(a[i]);
                }
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// No entry is parsed, so text read or defaulted always comes back split. With empty
        /// defaults the result is one empty string rather than an empty array.
        /// </summary>
        public static string[] ReadFromSDCard(string aKey, string[] aDefaultValues)
        {
            string s = "";
            string[] values = new string[0];

            for (int i = 0; i < aDefaultValues.Length; i++)
            {
                s += aDefaultValues[i];

                if (i != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                string t = ReadFromSDCard(aKey, s);
                // Trim also removes spaces and tabs at both ends of the whole text, so the first
                // and last elements lose any outer whitespace.
                values = t.Trim().Split(new char[] { '\t' });
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// Works like ReadFromSDCard(string, bool[]) but against the in-memory pairs. A missing key
        /// is added holding the joined defaults, and stored text longer than 256 characters is cut,
        /// with the cut kept in Values, so elements past that point are lost.
        /// </summary>
        public static bool[] Read(string aKey, bool[] aDefaultValues)
        {
            string s = "";
            bool[] values = new bool[0];

            for (int j = 0; j < aDefaultValues.Length; j++)
            {
                s += (aDefaultValues[j] ? "true" : "false");

                if (j != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                // The 256-character limit can cut an element in the middle; for a bool entry that
                // makes it read as false.
                string t = Read(aKey, s, 256);

                string[] a = t.Trim().Split(new char[] { '\t' });

                values = new bool[a.Length];

                for (int i = 0; i < a.Length; i++)
                {
                    values[i] = bool.TrueString.ToUpper().Equals(a[i].ToUpper());
                }
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// Same path as Read(string, bool[]). A cut at 256 characters can leave a shorter number: a
        /// last entry "12345" cut to "12" still parses and returns 12, not the defaults.
        /// </summary>
        public static int[] Read(string aKey, int[] aDefaultValues)
        {
            string s = "";
            int[] values = new int[0];

            for (int i = 0; i < aDefaultValues.Length; i++)
            {
                s += aDefaultValues[i].ToString();

                if (i != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                // A missing key stores the joined default text, so the next Save persists it.
                string t = Read(aKey, s, 256);
                string[] a = t.Trim().Split(new char[] { '\t' });

                values = new int[a.Length];

                for (int i = 0; i < a.Length; i++)
                {
                    values[i] = int.Parse(a[i]);
                }
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// Same path as the other array Reads but with no parsing, so only an exception inside the
        /// string Read leads to aDefaultValues.
        /// </summary>
        public static string[] Read(string aKey, string[] aDefaultValues)
        {
            string s = "";
            string[] values = new string[0];

            for (int i = 0; i < aDefaultValues.Length; i++)
            {
                s += aDefaultValues[i];

                if (i != aDefaultValues.Length - 1)
                {
                    s += "\t";
                }
            }

            try
            {
                string t = Read(aKey, s, 256);
                values = t.Trim().Split(new char[] { '\t' });
            }
            catch
            {
                values = aDefaultValues;
            }

            return values;
        }

        /// <summary>
        /// Lowercase "true" and "false" match what Read(string, bool) and the bool array Reads
        /// accept.
        /// </summary>
        public static void Write(string aKey, bool aValue)
        {
            Write(aKey, aValue ? "true" : "false");
        }

        /// <summary>
        /// Stored as decimal text; Apply reads such values back through the int Read, which clamps
        /// them.
        /// </summary>
        public static void Write(string aKey, byte aValue)
        {
            Write(aKey, aValue.ToString());
        }

        /// <summary>
        /// Stored through float.ToString; the float Read turns it back with double.Parse.
        /// </summary>
        public static void Write(string aKey, float aValue)
        {
            Write(aKey, aValue.ToString());
        }

        public static void Write(string aKey, string aValue)
        {
            // Keys and Values grow together and share an index; a key already present has its
            // value replaced in place.
            int x = Array.IndexOf(Keys, aKey);

            // A new key grows both arrays by one, copying the old entries and adding an empty slot
            // at the end, so adding n keys one by one costs n copies of each array.
            if (x == -1)
            {
                string[] keys = new string[Keys.Length + 1];
                Array.Copy(Keys, keys, Keys.Length);
                Keys = keys;

                string[] values = new string[Values.Length + 1];
                Array.Copy(Values, values, Values.Length);
                Values = values;

                x = Keys.Length - 1;
            }

            // Because IndexOf finds the existing key first, this path never creates a duplicate
            // key.
            Keys[x] = aKey;
            Values[x] = aValue;
        }

        /// <summary>
        /// Copies the live hardware state into the in-memory pairs; nothing reaches flash until
        /// Save runs.
        /// </summary>
        public static void SetFromMemory()
        {
            // Keys not written here, such as Device.Spectrometer.DACOffset, keep whatever value
            // Load or an earlier Read left in Values.
            Write("Device.GPS.Enabled", Hardware.GPS.Enabled);
            Write("Device.GPS.SyncSystemClock", Hardware.GPS.SyncSystemClock);
            Write("Device.GPS.TimeZoneOffset", Hardware.GPS.TimeZoneOffset);

            // The byte cast sends the enum through Write(string, byte), so its number is stored;
            // Apply reads it back clamped to 0..3.
            Write("Device.Keypad.Sounds", (byte)Environment.KeyPad.SoundVolumeLevel);

            Write("Device.Notifications.SoundsEnabled", Hardware.Device.NotificationSoundsEnabled);
            Write("Device.SerialNumber", Hardware.Device.SerialNumber);
            Write("Device.TemperatureSensor0.Enabled", Hardware.Battery.TemperatureSensorEnabled);

            Write("Device.Watchdog.Enabled", Hardware.Watchdog.Enabled);

            Write("Device.TemperatureSensor0.CalibrationCoefficient", Hardware.Temperature.CalibrationCoefficient);

            Write("Device.ReferenceVoltage", Hardware.Device.ReferenceVoltage);

            Write("Device.Wifi.Enabled", Hardware.Esp32.Enabled);
            Write("Device.Wifi.SSID", Hardware.Esp32.SSID);
            Write("Device.Wifi.NetworkKey", Hardware.Esp32.NetworkKey);

            Write("Device.Screen.SaveToDisk", Hardware.Display.SaveToDisk);

            // Stored as the enum's number, which Apply reads back clamped to 0..3.
            Write("Device.Backlight.Intensity", (byte)Hardware.Backlight.Intensity);

            Write("Device.PowerSavings.Enabled", Hardware.Device.PowerSavingsEnabled);

            Write("Device.Log.Enabled", Hardware.Device.LogEnabled);

            // The float cast stores the language number as float text, such as "2"; Apply parses
            // it with the int Read and clamps it to 0..4.
            Write("Device.Language", (float)OldSettings.Language);
        }

        /// <summary>
        /// Writes the in-memory pairs to the user block at DefaultAddress.
        /// </summary>
        public static void Save()
        {
            Save(DefaultAddress);
        }

        /// <summary>
        /// Writes the current in-memory pairs as the factory block, leaving the user block
        /// untouched.
        /// </summary>
        public static void SaveFactoryDefaults()
        {
            Save(FactoryDefaultsAddress);
        }

        /// <summary>
        /// Block layout: bytes 0..5 are the header 5,4,3,2,1,0, 6..9 the total length, 10..13 the
        /// pair count, then each key and value length-prefixed.
        /// </summary>
        public static void Save(uint aBaseAddress)
        {
            // emptyCount sizes the compacted arrays; the second loop must keep exactly the keys
            // this loop did not count.
            int emptyCount = 0;

            int x;
            
            // Pairs with blank or whitespace-only keys are dropped here and the compacted arrays
            // replace Keys and Values before anything is written.
            for (x = 0; x < Keys.Length; x++)
            {
                if (Keys[x].Trim().Length == 0)
                {
                    emptyCount += 1;
                }
            }

            // Both new arrays take the surviving key count, so Keys and Values stay the same
            // length after compaction.
            string[] keys = new string[Keys.Length - emptyCount];
            string[] values = new string[Keys.Length - emptyCount];

            int c = 0;
            for (int b = 0; b < Keys.Length; b++)
            {
                if (Keys[b].Trim().Length > 0)
                {
                    keys[c] = Keys[b];
                    values[c] = Values[b];
                    c += 1;

                }
            }

            Keys = keys;
            Values = values;

            // The block is assembled in a growable memory stream first, so the total length is
            // known before anything is erased or written.
            MemoryStream stream = new MemoryStream();

            // write header
            stream.WriteByte(5);
            stream.WriteByte(4);
            stream.WriteByte(3);
            stream.WriteByte(2);
            stream.WriteByte(1);
            stream.WriteByte(0);

            // make room for length
            stream.Seek(4, System.IO.SeekOrigin.Current);

            // write count
            byte[] b1 = BitUtils.GetBytes(Keys.Length);
            // Load reads this count with BitUtils.ToInt32 at offset 10, so the byte form must
            // match that routine.
            stream.Write(b1, 0, b1.Length);

            int i;

            byte[] bytes, lengthBytes;

            int length;

            // Each pair is written key first, then value, and each length is the UTF-8 byte count,
            // not the character count: a value "é" is stored as length 2 followed by two bytes.
            for (i = 0; i < Keys.Length; i++)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(Keys[i]);
                length = bytes.Length;
                
                lengthBytes = BitUtils.GetBytes(length);

                stream.Write(lengthBytes, 0, lengthBytes.Length);
                stream.Write(bytes, 0, bytes.Length);

                bytes = System.Text.Encoding.UTF8.GetBytes(Values[i]);
                length = bytes.Length;
 
                lengthBytes = BitUtils.GetBytes(length);

                stream.Write(lengthBytes, 0, lengthBytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }


            // This length includes the 14-byte header, which Load relies on when it works out how
            // many pages to read.
            int totalLength = (int)stream.Length;

            // update length
            byte[] b2 = BitUtils.GetBytes(totalLength);
            // Patches the reserved slot at offset 6 with the final length, overwriting the zeros
            // left by the earlier seek.
            stream.Seek(6, System.IO.SeekOrigin.Begin);
            stream.Write(b2, 0, b2.Length);

            // Rewinding is needed because the page loop reads the block back out of this same
            // stream.
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            // erase all file sectors
            int sectorCount = (int)(stream.Length / 256000) + 1;

            for (i = 0; i < sectorCount; i++)
            {
                Hardware.ExternalFlash.EraseSector((uint)(aBaseAddress + (i * 256000)));
            }

            // Integer division plus one always writes a final partly filled page; e.g. 1100 bytes
            // gives 3 pages of 512, the last padded with zeros.
            int pageCount = (int)(stream.Length / 512) + 1;
            
            for (i = 0; i < pageCount; i++)
            {
                // Each page buffer starts zeroed, and the last Read returns fewer bytes, so the
                // tail of the final page stays zero. A block of exactly 1024 bytes still gets a
                // third page, written as all zeros.
                byte[] page = new byte[512];
                stream.Read(page, 0, 512);

                // Pages go to consecutive 512-byte addresses from the base, the same addresses
                // Load reads.
                uint pageAddress = GetPageAddress(i, aBaseAddress);
                
                Hardware.ExternalFlash.WritePage(pageAddress, page, 10);
            }

            // destroy memory stream so that it's GC-d
            stream.SetLength(0);
            stream = null;

        }


        /// <summary>
        /// Only fills Keys and Values; Apply must run afterwards for the hardware to take the
        /// values.
        /// </summary>
        public static void Load()
        {
            Load(DefaultAddress);
        }

        /// <summary>
        /// Every value read here passes through Read, so any key missing from the loaded set is
        /// added with the default shown.
        /// </summary>
        public static void Apply()
        {
            // Each Read here both returns a value and, when the key is missing, adds it to Values,
            // so a later Save persists the defaults.
            Hardware.Watchdog.Enabled = Read("Device.Watchdog.Enabled", false);
            Hardware.GPS.Enabled = Read("Device.GPS.Enabled", true);
            Hardware.GPS.SyncSystemClock = Read("Device.GPS.SyncSystemClock", true);
            // Default -8 hours, clamped to the range -12 to +14.
            Hardware.GPS.TimeZoneOffset = Read("Device.GPS.TimeZoneOffset", -8.0f, -12.0f, 14.0f);
            Hardware.Device.PowerSavingsEnabled = Read("Device.PowerSavings.Enabled", false);
            Hardware.Device.NotificationSoundsEnabled = Read("Device.Notifications.SoundsEnabled", true);

            // The value is clamped to 0..3 before the casts, so the enum always gets one of four
            // numbers.
            Hardware.KeyPad.SoundVolume s = (Hardware.KeyPad.SoundVolume)(byte)Read("Device.Keypad.Sounds", 3, 0, 3);
            Environment.KeyPad.SoundVolumeLevel = s;
            
            // At most 64 characters of the stored text are read, and the truncation is kept in
            // Values; the result is upper-cased before filtering.
            string sn = Read("Device.SerialNumber", "75X-000-000000", 64).ToUpper();
            sn = Core.Utils.StringUtils.GetCharactersInAlphabet(sn, "ABCDEFGHIJKLMNOPQRSTUVWXYZ-0123456789");

            // After unknown characters are stripped, a result shorter than 6 or longer than 30
            // falls back to a fixed serial.
            if (sn.Length < 6 || sn.Length > 30)
            {
                sn = "75X-000-00000";
            }

            // Only the hardware gets the cleaned or fallback serial; Values still holds the raw
            // stored text until SetFromMemory writes it back.
            Hardware.Device.SerialNumber = sn;

            Hardware.Battery.TemperatureSensorEnabled = Read("Device.TemperatureSensor0.Enabled", false);
            
            Hardware.Watchdog.Enabled = Read("Device.Watchdog.Enabled", false);
            // Initialize runs after Enabled has been set, so it sees the value from settings.
            Hardware.Watchdog.Initialize();

            // Spectrometer initialization *must* come after the
            // watchdog is enabled.
            
            Hardware.Spectrometer.Init(10);
            // Default 0.5, clamped to 0.01..0.99, and set only after Init has run.
            Hardware.Spectrometer.SetDAC(Read("Device.Spectrometer.DACOffset", 0.5f, 0.01f, 0.99f));

            Hardware.Device.LogEnabled = Read("Device.Log.Enabled", false);

            // The range is the whole float range, so this value is only parsed, with no clamping
            // in effect.
            Hardware.Temperature.CalibrationCoefficient = Read("Device.TemperatureSensor0.CalibrationCoefficient", 1.0f, float.MinValue, float.MaxValue);

            // Default 3.3, clamped to 0.1..4.0.
            Hardware.Device.ReferenceVoltage = Read("Device.ReferenceVoltage", 3.3f, 0.1f, 4.0f);

            // Wifi follows the stored setting on board version 5 or later, or on anything not
            // F750; otherwise it is forced off.
            if (Environment.BoardVersion >= 5 || !Environment.IsF750)
            {
                Hardware.Esp32.Enabled = Read("Device.Wifi.Enabled", false);
            }
            else
            {
                // On this branch Device.Wifi.Enabled is never read, so a missing key is not added
                // to Values here.
                Hardware.Esp32.Enabled = false;
            }

            // Default 0, clamped to 0..3 before the casts to the intensity enum.
            Hardware.Backlight.IntensityLevel l = (Hardware.Backlight.IntensityLevel)(byte)Read("Device.Backlight.Intensity", 0, 0, 3);
            Hardware.Backlight.Intensity = l;

            
            // SSID and key are read up to 64 characters, with any cut stored back into Values.
            Hardware.Esp32.SSID = Read("Device.Wifi.SSID", "NotSet", 64);
            Hardware.Esp32.NetworkKey = Read("Device.Wifi.NetworkKey", "abc", 64);
            Hardware.Display.SaveToDisk = Read("Device.Screen.SaveToDisk", false);

            // The language value is clamped to 0..4 before the cast to the enum.
            Core.Text.Phrases.Language v = (Core.Text.Phrases.Language)(byte)Read("Device.Language", 0, 0, 4);
            OldSettings.Language = v;
            // Set is given OldSettings.Language, so that field must be assigned first.
            Core.Text.Phrases.Set(OldSettings.Language);
        }

        /// <summary>
        /// Replaces Keys and Values with the factory block. A following Apply pushes those values
        /// to the hardware, and a following Save() writes them over the user block at
        /// DefaultAddress.
        /// </summary>
        public static void LoadFactoryDefaults()
        {
            Load(FactoryDefaultsAddress);
        }

        /// <summary>
        /// pageCount starts at 1, so only page 0 is read at first; the header on that page decides
        /// the format and, for the current format, how many pages the loop reads in all.
        /// </summary>
        public static void Load(uint aBaseAddress)
        {
            MemoryStream ms = null;

            int pageCount = 1;

            for (int i = 0; i < pageCount; i++)
            {
                uint pageAddress = GetPageAddress(i, aBaseAddress);

                // Page 0 is read here, and HasOldSettings and HasNewSettings each read the same
                // page again for their header checks.
                byte[] page = Hardware.ExternalFlash.ReadPage(pageAddress);

                if (i == 0)
                {
                    // compatibility hold-over from wF500 settings format

                    if (HasOldSettings(aBaseAddress))
                    {
                        // The older layout is not parsed from this page; OldSettings loads its own
                        // fields, and a fixed list of 23 keys is rebuilt from them.
                        OldSettings.Load(false);

                        Keys = new string[23];

                        Keys[0] = "Device.SerialNumber";
                        Keys[1] = "Device.Log.Enabled";
                        Keys[2] = "Device.Watchdog.Enabled";
                        Keys[3] = "Device.PowerSavings.Enabled";
                        Keys[4] = "Device.GPS.Enabled";
                        Keys[5] = "Device.Backlight.Intensity";
                        Keys[6] = "Device.Keypad.Sounds";
                        Keys[7] = "Device.Notifications.SoundsEnabled";
                        Keys[8] = "Device.Language";

                        // The C0..C5 and TemperatureSensor1 keys are kept in the pairs even though
                        // Apply does not read them, so the next Save carries them into the new
                        // format.
                        Keys[9] = "Device.Spectrometer.C0";
                        Keys[10] = "Device.Spectrometer.C1";
                        Keys[11] = "Device.Spectrometer.C2";
                        Keys[12] = "Device.Spectrometer.C3";
                        Keys[13] = "Device.Spectrometer.C4";
                        Keys[14] = "Device.Spectrometer.C5";
                        Keys[15] = "Device.Spectrometer.DACOffset";

                        Keys[16] = "Device.Wifi.Enabled";
                        Keys[17] = "Device.Wifi.SSID";
                        Keys[18] = "Device.Wifi.NetworkKey";

                        Keys[19] = "Device.TemperatureSensor0.Enabled";
                        Keys[20] = "Device.TemperatureSensor0.CalibrationCoefficient";
                        Keys[21] = "Device.TemperatureSensor1.CalibrationCoefficient";

                        Keys[22] = "Device.ReferenceVoltage";


                        Values = new string[23];

                        Values[0] = OldSettings.OldSerialNumber;
                        Values[1] = OldSettings.OldLoggingEnabled ? "true" : "false";
                        Values[2] = OldSettings.OldWatchdogEnabled ? "true" : "false";
                        Values[3] = OldSettings.OldPowerSavingsEnabled ? "true" : "false";
                        Values[4] = OldSettings.OldGPSEnabled ? "true" : "false";
                        Values[5] = OldSettings.OldBacklightIntensity.ToString();
                        Values[6] = OldSettings.OldKeypadSounds.ToString();
                        // A notification setting greater than zero means enabled.
                        Values[7] = OldSettings.OldNotificationSounds > 0 ? "true" : "false";
                        // The language is stored as its byte number, the same form SetFromMemory
                        // produces and Apply's int Read expects.
                        Values[8] = ((byte)OldSettings.Language).ToString();

                        Values[9] = OldSettings.OldC0String;
                        Values[10] = OldSettings.OldC1String;
                        Values[11] = OldSettings.OldC2String;
                        Values[12] = OldSettings.OldC3String;
                        Values[13] = OldSettings.OldC4String;
                        Values[14] = OldSettings.OldC5String;
                        Values[15] = StringUtils.Format(OldSettings.OldSpectrometerOffset, 3);

                        // Migrated settings always come out with wifi enabled, whatever the older
                        // layout held.
                        Values[16] = bool.TrueString.ToLower();
                        Values[17] = OldSettings.OldNetworkSSID;
                        Values[18] = OldSettings.OldNetworkKey;

                        Values[19] = OldSettings.OldBatteryTemperatureAdjustmentEnabled ? "true" : "false";
                        Values[20] = StringUtils.Format(OldSettings.OldFirstSensorTempCorrection, 5);
                        Values[21] = StringUtils.Format(OldSettings.OldSecondSensorTempCorrection, 5);

                        Values[22] = StringUtils.Format(OldSettings.OldReferenceVoltage, 3);
                        
                        // The early return skips the parsing loop; the flash block keeps the older
                        // layout until a Save rewrites it in the new format.
                        return;
                    }
                    else if (HasNewSettings(aBaseAddress))
                    {
                        // The length word at offset 6 counts the whole block including the 14-byte
                        // header, so e.g. 1100 bytes gives 1100/512+1 = 3 pages to read.
                        pageCount = (BitUtils.ToInt32(page, 6) / 512) + 1;

                        // Offset 10 holds the pair count written by Save; offsets 0..5 are the
                        // header and 6..9 the total length.
                        Keys = new string[BitUtils.ToInt32(page, 10)];
                        Values = new string[Keys.Length];

                        // init new memory stream we'll use for caching settings from flash
                        ms = new MemoryStream(new byte[pageCount * 512]);

                        // store what we've got
                        ms.Write(page, 14, page.Length - 14);
                    }
                    else
                    {
                        // Neither header matched, so Keys and Values keep whatever they held
                        // before and only an error code is beeped.
                        Hardware.Beeper.ErrorCode(Hardware.Beeper.ERROR_SETTINGS_CORRUPT);
                        
                        return;
                    }
                }
                else
                {
                    // Pages after the first are appended whole, so any zero padding at the end of
                    // the last page is copied but never parsed.
                    ms.Write(page, 0, page.Length);
                }
            }

            // The pairs are parsed from the start of the cached data, and the stored count decides
            // how many are read.
            ms.Seek(0, System.IO.SeekOrigin.Begin);

            // Each pair is read in the same key-then-value order that Save wrote them.
            for (int k = 0; k < Keys.Length; k++)
            {
                try
                {
                    // Keys and values alternate, each as a 32-bit length followed by that many
                    // UTF-8 bytes, in the order Save wrote them.
                    Keys[k] = BitUtils.ToString_Int32LengthPrefixed(ms);
                    Values[k] = BitUtils.ToString_Int32LengthPrefixed(ms);
                }
                catch
                {
                    // A pair that fails to parse gets placeholder text instead of aborting, so
                    // later pairs are still tried and the key count stays as stored.
                    Keys[k] = "ErrLoading" + k;
                    Values[k] = "ErrAtMemoryLocation" + ms.Position;
                }
            }

            // destroy memory stream so that it's GC-d
            ms = null;
        }
    }
}
