/*
 * Stores the instrument's settings as one 512-byte page and reads them back into static fields.
 * Save packs the fields in a fixed order behind a six-byte header, erases a flash sector and
 * writes the page. For the factory page it also writes the same bytes to FactoryDefaults.bin in
 * the settings folder. Load reads the page from flash or from that file, checks the header, and
 * decodes the fields in exactly the order Save wrote them, replacing many out-of-range values with
 * defaults. Reset and LoadFactoryDefaults are built from these two, so the write order and the
 * read order must always match.
 */
using System;
using System.IO;
using Microsoft.SPOT;

using Core.Hardware;
using Core.Text;
using static Core.Text.Phrases;
using System.Text;

namespace Core.Utils
{
    /// <summary>
    /// All state is static, so every caller shares one copy of the settings, and Save and Load act
    /// on these same fields. A field's place in the page is set only by its position in the write
    /// and read sequences. A new setting must be added at the same point in both Save and Load, and
    /// adding it at the end keeps the offsets of existing fields unchanged.
    /// </summary>
    public class OldSettings
    {
        /// <summary>
        /// Values for MenuMode. Load falls back to MENUMODE_STANDARD when the stored byte is above
        /// 3.
        /// </summary>
        const byte MENUMODE_STANDARD = 0;
        const byte MENUMODE_SIMPLE = 1;

        static string[] Models = new string[0];

        /// <summary>
        /// Written first after the header and read back as is. Load does not branch on it, so the
        /// layout does not depend on this value.
        /// </summary>
        static byte FileFormatVersion = 0;
        public static Language Language = Language.ENGLISH;
        static double LampAutomaticGain = 0.5;
        static ushort IntegrationTime = 100;
            
        /// <summary>
        /// Saved as a ushort in ten-thousandths, so only values from 0 to 6.5535 fit the stored
        /// form. For example, 0.4 gives 4000 on save and 4000 / 10000 = 0.4 on load.
        /// </summary>
        public static double OldSpectrometerOffset = 0.4f;
        static int ScansToAverage = 4;
        public static bool OldGPSEnabled = false;
        static byte MenuMode = MENUMODE_STANDARD;
        static byte ReferenceMode = 1;
        public static bool OldWatchdogEnabled = true;
        public static bool OldPowerSavingsEnabled = true;
        public static bool OldLoggingEnabled = false;
        static bool DefaultShutterState = false;
        static byte SkipPost = 0;
        public static byte OldBacklightIntensity = 0;
        public static byte OldKeypadSounds = 1;
        public static byte OldNotificationSounds = 1;
        static byte DefaultLampState = 0;
        static string RecordPrefix = "UNTITLED";
        /// <summary>
        /// Saved as a length-prefixed UTF-8 string. If reading it fails, Load sets it to an empty
        /// string and keeps going.
        /// </summary>
        static string RecordPrefixes = "";
        public static string OldSerialNumber = "";
        static string Model = String.Empty;
        static float C0 = 300f;
        static float C1 = 3.3f;
        static float C2 = 0f;
        static float C3 = 0f;
        static float C4 = 0f;
        static float C5 = 0f;
        /// <summary>
        /// Text forms of C0 to C5, kept alongside the floats. Save and Load fill an empty string
        /// from the float with the "G" format. The initial texts here are also the values that
        /// Load's final check treats as a failed load.
        /// </summary>
        public static string OldC0String = "300";
        public static string OldC1String = "3.3";
        public static string OldC2String = "0.0";
        public static string OldC3String = "0.0";
        public static string OldC4String = "0.0";
        public static string OldC5String = "0.0";
        public static string OldNetworkSSID = "";
        public static string OldNetworkKey = "";
        static float ZeroOffset = 0f;
        static long LampAge = 0;
        static long LampTimeout = 10; //minutes
        /// <summary>
        /// Temperature coefficients saved and loaded as raw floats, in the order A, B, D, G. No
        /// range check is applied on load.
        /// </summary>
        static float TempAdjustedmentCoefficientA = 0.00019999998f;
        static float TempAdjustedmentCoefficientB = 2500f;
        static float TempAdjustedmentCoefficientD = 290.4f;
        static float TempAdjustedmentCoefficientG = 0.777f;
        public static bool OldBatteryTemperatureAdjustmentEnabled = false;
        static bool VoltageCorrectionEnabled = false;
        static float LampStabilityCriteria = 10f;
        static float SpectrometerShutterOpenLinearityCriteria = 0.9999f;
        static float SpectrometerShutterClosedLinearityCriteria = 0.9999f;
        static ushort ShutterOpenDelay = 500;
        static ushort ShutterCloseDelay = 500;
        static ushort LampOnDelay = 750;
        static ushort LampOffDelay = 300;
        /// <summary>
        /// Auto integration time limits for shutter closed and shutter open. Load resets a target
        /// saturation outside 0 to 100 and a sample count outside 6 to 74. Minimum and maximum
        /// values above their caps are replaced.
        /// </summary>
        static float AutoIntTimeShutterClosedTargetSaturation = 90;
        static int AutoIntTimeShutterClosedSampleCount = 10;
        static ushort AutoIntTimeShutterClosedMinimum = 20;
        static ushort AutoIntTimeShutterClosedMaximum = 1000;
        static float AutoIntTimeShutterOpenTargetSaturation = 90;
        static int AutoIntTimeShutterOpenSampleCount = 10;
        static ushort AutoIntTimeShutterOpenMinimum = 20;
        static ushort AutoIntTimeShutterOpenMaximum = 500;
        
        public static float OldReferenceVoltage = 3.333f;
        public static float OldFirstSensorTempCorrection = 1f;
        public static float OldSecondSensorTempCorrection = 1f;
        static bool SpectrometerBaselineCorrection = false;

        static uint DefaultAddress = 0 * 256; //page address to use when reading/writing settings between power cycles
        static uint FactoryDefaultsAddress = 1024 * 256; //page address to use when reading/writing factory default settings
        
        public static float[] LotScores = null;
        static ushort LotNumber = 0;
        static ushort SampleNumber = 0;
        static ushort IncrementLotEveryXSamples = 0;
        static bool UseLotAndSampleAsMeasurementSuffix = false;
        static bool IncrementSampleAfterMeasurement = true;
        static bool DecrementSampleAfterDelete = false;
        
        
        static bool TrainingSet_EstimateDarkOpenSpectra = true;
        static bool TrainingSet_EstimateDarkClosedSpectra = true;
        static ushort TrainingSet_ScansToAverage = 4;
      
        /// <summary>
        /// True while Save is building and writing a page; public so that other code can check it.
        /// </summary>
        public static bool Saving = false;
        /// <summary>
        /// Set at the end of every Load, even when only SD settings were asked for and no page was
        /// read.
        /// </summary>
        public static bool ErrorLoadingSettings = false;

        #region Public method(s)
        #region Save
        /// <summary>
        /// Writes the current settings to the factory-defaults page and also to
        /// FactoryDefaults.bin. Load prefers that file when it is asked to load from disk.
        /// </summary>
        public static void SaveDefaults()
        {
            Save(FactoryDefaultsAddress, true);
        }

        /// <summary>
        /// Writes the current settings to the page that is read on a normal power-up. No file copy
        /// is made.
        /// </summary>
        public static void Save()
        {
            Save(DefaultAddress, false);
        }

        /// <summary>
        /// Builds the whole page in memory before touching flash, so the sector is erased only once
        /// the bytes are ready. Each field's bytes are copied at index, and index then moves by
        /// their length. Variable-length strings therefore shift every later field. If the packed
        /// data outgrew the 512-byte buffer, Array.Copy would throw before anything was erased.
        /// </summary>
        public static void Save(uint aPage, bool aAlsoSaveToDisk)
        {
            // Cleared only at the end of this method.
            Saving = true;
            byte[] b; //temp storage array
            // Bytes past the last field stay zero and are written as part of the page and of the
            // file.
            byte[] page = new byte[512];

            //page identification header
            page[0] = 0;
            page[1] = 1;
            page[2] = 2;
            page[3] = 3;
            page[4] = 4;
            page[5] = 5;

            //general settings
            int index = 6;
            // Field data starts at offset 6, right after the header that Load checks byte by byte.
            page[index] = FileFormatVersion;
            index++;

            page[index] = (byte)Language;
            index++;

            // Stored as hundredths in a ushort, rounded, e.g. 0.5 gives 50. Load divides by 100, so
            // only two decimals survive.
            b = BitUtils.GetBytes((ushort)(LampAutomaticGain * 100 + 0.5));
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetBytes(IntegrationTime);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // Same rounding as the gain above, but in ten-thousandths. For example, 0.4f gives
            // 4000.00006 + 0.5, which truncates to 4000.
            b = BitUtils.GetBytes((ushort)(OldSpectrometerOffset * 10000 + 0.5));
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // Narrowed to ushort to match the ToUShort read in Load, so counts above 65535 do not
            // fit.
            b = BitUtils.GetBytes((ushort)ScansToAverage);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // Here true is written as 0 and false as 255, the reverse of the flags further down
            // that use 255 for true. Load reads this byte and the GPS byte with BitUtils.ToBool
            // rather than a != 0 test.
            page[index] = DefaultShutterState ? (byte)0 : (byte)255;
            index++;

            page[index] = DefaultLampState;
            index++;

            // The prefix is the UTF-8 byte count, as for the serial number and network fields
            // further down.
            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(RecordPrefix).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(RecordPrefix);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // Model uses the same layout: a byte-count prefix, then the UTF-8 bytes. An empty
            // Model writes only the prefix, with a count of 0.
            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(Model).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(Model);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // C0 to C3 are written as floats here. Their text forms follow later, after LampAge,
            // and C4 and C5 come near the end of the page.
            b = BitUtils.GetFloatBytes(C0);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(C1);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(C2);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(C3);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // Same inverted encoding as DefaultShutterState: 0 means enabled.
            page[index] = OldGPSEnabled ? (byte)0 : (byte)255;
            index++;

            b = BitUtils.GetFloatBytes(ZeroOffset);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            //alarm on is not used anymore
            b = BitUtils.GetBytes(0);
            // Takes up the slot that Load reads into trash with ToInt32, so that every later
            // offset stays aligned.
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            page[index] = OldKeypadSounds;
            index++;

            b = BitUtils.GetBytes(LampAge);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // An empty text form is replaced from the float before writing. For example, C1 = 3.3f
            // gives "3.3". The string field itself is updated, not just the bytes that are
            // written.
            if (OldC0String.Length == 0)
                OldC0String = C0.ToString("G");
            // Prefixed with the character count rather than the UTF-8 byte count. The two are the
            // same for ASCII text such as digits, signs and points.
            b = BitUtils.GetBytes(OldC0String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC0String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            if (OldC1String.Length == 0)
                OldC1String = C1.ToString("G");
            b = BitUtils.GetBytes(OldC1String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC1String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            if (OldC2String.Length == 0)
                OldC2String = C2.ToString("G");
            b = BitUtils.GetBytes(OldC2String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC2String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            if (OldC3String.Length == 0)
                OldC3String = C3.ToString("G");
            b = BitUtils.GetBytes(OldC3String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC3String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(LampStabilityCriteria);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(SpectrometerShutterOpenLinearityCriteria);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(RecordPrefixes).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(RecordPrefixes);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(SpectrometerShutterClosedLinearityCriteria);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(ShutterOpenDelay);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(ShutterCloseDelay);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(LampOnDelay);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(LampOffDelay);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(AutoIntTimeShutterClosedTargetSaturation);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            // The int sample count is written as a float. Load reads it with ToFloat and truncates
            // it back to int, so both sides must keep this float form.
            b = BitUtils.GetFloatBytes(AutoIntTimeShutterClosedSampleCount);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(AutoIntTimeShutterClosedMinimum);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(AutoIntTimeShutterClosedMaximum);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(AutoIntTimeShutterOpenTargetSaturation);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(AutoIntTimeShutterOpenSampleCount);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(AutoIntTimeShutterOpenMinimum);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(AutoIntTimeShutterOpenMaximum);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // LampTimeout is a long but is stored as a ushort. Load then clamps it to 10..60.
            b = BitUtils.GetBytes((ushort)LampTimeout);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(TempAdjustedmentCoefficientA);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(TempAdjustedmentCoefficientB);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(TempAdjustedmentCoefficientD);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetFloatBytes(TempAdjustedmentCoefficientG);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            // From here on, a flag byte is 255 for true and 0 for false, and Load treats any
            // nonzero byte as true.
            page[index] = OldBatteryTemperatureAdjustmentEnabled ? (byte)255 : (byte)0;
            index++;

            b = BitUtils.GetFloatBytes(OldReferenceVoltage);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(OldFirstSensorTempCorrection);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            page[index] = VoltageCorrectionEnabled ? (byte)255 : (byte)0;
            index++;

            page[index] = OldLoggingEnabled ? (byte)255 : (byte)0;
            index++;

            page[index] = OldPowerSavingsEnabled ? (byte)255 : (byte)0;
            index++;

            page[index] = OldWatchdogEnabled ? (byte)255 : (byte)0;
            index++;

            b = BitUtils.GetBytes(LotNumber);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(SampleNumber);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = BitUtils.GetBytes(IncrementLotEveryXSamples);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            page[index] = UseLotAndSampleAsMeasurementSuffix ? (byte)255 : (byte)0;
            index++;
            page[index] = IncrementSampleAfterMeasurement ? (byte)255 : (byte)0;
            index++;
            page[index] = DecrementSampleAfterDelete ? (byte)255 : (byte)0;
            index++;
            // Stored minus one and restored plus one on load. The default 1 is stored as 0. A
            // value of 0 wraps to 255 and comes back as (byte)256 = 0, so it survives the round
            // trip.
            page[index] = (byte)(ReferenceMode - 1);
            index++;
            page[index] = TrainingSet_EstimateDarkClosedSpectra ? (byte)255 : (byte)0;
            index++;
            page[index] = TrainingSet_EstimateDarkOpenSpectra ? (byte)255 : (byte)0;
            index++;
            b = BitUtils.GetBytes(TrainingSet_ScansToAverage);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(OldSecondSensorTempCorrection);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            page[index] = SpectrometerBaselineCorrection ? (byte)255 : (byte)0;
            index++;
            page[index] = OldNotificationSounds;
            index++;

            b = BitUtils.GetFloatBytes(C4);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            if (OldC4String.Length == 0)
                OldC4String = C4.ToString("G");
            b = BitUtils.GetBytes(OldC4String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC4String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetFloatBytes(C5);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            if (OldC5String.Length == 0)
                OldC5String = C5.ToString("G");
            b = BitUtils.GetBytes(OldC5String.Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldC5String);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            page[index] = OldBacklightIntensity;
            index++;

            page[index] = MenuMode;
            index++;

            // The serial number and the network SSID and key use the same byte-count prefix and
            // UTF-8 layout as RecordPrefix.
            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(OldSerialNumber).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldSerialNumber);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            page[index] = SkipPost;
            index++;

            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(OldNetworkSSID).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldNetworkSSID);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            b = BitUtils.GetBytes(System.Text.Encoding.UTF8.GetBytes(OldNetworkKey).Length);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;
            b = System.Text.Encoding.UTF8.GetBytes(OldNetworkKey);
            System.Array.Copy(b, 0, page, index, b.Length);
            index += b.Length;

            //save to flash memory
            ExternalFlash.EraseSector(aPage);
            // The sector is erased first because flash programming can only clear bits, so writing
            // over old data without an erase would merge the two.
            ExternalFlash.WritePage(aPage, page, 0x0A);

            if (aAlsoSaveToDisk)
            {
                // The file gets the whole page, header and zero padding included, so Load can use
                // it in place of the factory flash page without converting it.
                string tmp = System.IO.Path.Combine(Environment.SettingsFolder, "FactoryDefaults.bin");
                FileUtils.Delete(tmp);

                System.IO.File.WriteAllBytes(tmp, page);
            }
            Saving = false;
        }
        #endregion
        #region Reset
        /// <summary>
        /// Blanks the normal settings page in flash, then reloads from it.
        /// </summary>
        public static void Reset()
        {
            // The all-zero page lacks the 0..5 header. If flash returns it as written, Load skips
            // decoding, and the in-memory values stay as they were.
            byte[] b = new byte[512];
            ExternalFlash.EraseSector(DefaultAddress);
            ExternalFlash.WritePage(DefaultAddress, b, 0x0A);
            // Also sets ErrorLoadingSettings, based on the text forms of C0 to C3 that are still
            // in memory.
            Load(false);
        }
        #endregion
        #region Load Factory Defaults
        /// <summary>
        /// Reads the factory page, or FactoryDefaults.bin when aLoadFromDisk is set and the file
        /// exists. It then writes the result to the normal page, so later power-ups start from
        /// those values.
        /// </summary>
        public static void LoadFactoryDefaults(bool aLoadFromDisk)
        {
            Load(false, FactoryDefaultsAddress, aLoadFromDisk);
            // Saves whatever is in memory after the load. If the factory header did not match,
            // that is the previous settings, unchanged.
            Save(DefaultAddress, false);
        }
        #endregion
        #region Load
        /// <summary>
        /// Reads the normal power-up page from flash and never from the file.
        /// </summary>
        public static void Load(bool aLoadSDSettingsOnly)
        {
            Load(aLoadSDSettingsOnly, DefaultAddress, false);
        }

        /// <summary>
        /// With aLoadSDSettingsOnly set, nothing is read and only the final ErrorLoadingSettings
        /// check runs. Otherwise the page comes from the file, when asked for and present, or else
        /// from flash at aPage. It is decoded only if its header matches.
        /// </summary>
        public static void Load(bool aLoadSDSettingsOnly, uint aPage, bool aLoadFromDisk)
        {
            if (!aLoadSDSettingsOnly)
            {
                byte[] page;

                // The file is used only if it exists; otherwise this reads the same flash page as
                // a normal load.
                if (aLoadFromDisk)
                {
                    string tmp = System.IO.Path.Combine(Environment.SettingsFolder, "FactoryDefaults.bin");
                    FileInfo f = new FileInfo(tmp); 
                    if (f.Exists)
                    {
                        page = System.IO.File.ReadAllBytes(tmp);
                    }
                    else
                    {
                        page = ExternalFlash.ReadPage(aPage);
                    }
                }
                else
                {
                    page = ExternalFlash.ReadPage(aPage);
                }

                // The six header bytes must read 0, 1, 2, 3, 4, 5 exactly as Save wrote them. Any
                // other page leaves all fields unchanged, including a blank or erased one.
                if (page[0] == 0 && page[1] == 1 && page[2] == 2 && page[3] == 3 && page[4] == 4 && page[5] == 5)
                {
                    // A failure partway through is swallowed. Fields already decoded keep their
                    // new values and the rest keep their old ones, and the checks after this block
                    // still run.
                    try
                    {
                        int index = 6;

                        //General settings
                        FileFormatVersion = page[index];
                        index++;
                        Language = (Language)page[index];
                        index++;

                        // The reverse of Save's scaling. For example, a stored 50 becomes 50 /
                        // 100f = 0.5.
                        LampAutomaticGain = BitUtils.ToUShort(page, ref index) / 100f;
                        IntegrationTime = BitUtils.ToUShort(page, ref index);
                        OldSpectrometerOffset = BitUtils.ToUShort(page, ref index) / 10000f;
                        ScansToAverage = BitUtils.ToUShort(page, ref index);
                        // Reads the inverted byte that Save wrote, where 0 meant true. Its meaning
                        // depends on how ToBool maps bytes.
                        DefaultShutterState = BitUtils.ToBool(page, ref index);
                        DefaultLampState = page[index];
                        index++;
                        RecordPrefix = BitUtils.ToString(page, ref index);

                        Model = BitUtils.ToString(page, ref index);
                        C0 = BitUtils.ToFloat(page, ref index);
                        C1 = BitUtils.ToFloat(page, ref index);
                        C2 = BitUtils.ToFloat(page, ref index);
                        C3 = BitUtils.ToFloat(page, ref index);
                        
                        OldGPSEnabled = BitUtils.ToBool(page, ref index);
                        ZeroOffset = BitUtils.ToFloat(page, ref index);
                        
                        // Reads and discards the integer that Save always writes as 0, only to
                        // move index past it.
                        int trash = BitUtils.ToInt32(page, ref index);
                        // A keypad sound byte above 3 is read as 3. Bytes from 0 to 3 are kept as
                        // stored.
                        if (page[index] > 3)
                            OldKeypadSounds = 3;
                        else
                            OldKeypadSounds = page[index];
                        index++;
                        LampAge = BitUtils.ToLong(page, ref index);
                        OldC0String = BitUtils.ToString(page, ref index);
                        // An empty stored string is rebuilt from the float just read. A stored C2
                        // of 0f gives "0" rather than the initial "0.0".
                        if (OldC0String.Length == 0)
                            OldC0String = C0.ToString("G");
                        OldC1String = BitUtils.ToString(page, ref index);
                        if (OldC1String.Length == 0)
                            OldC1String = C1.ToString("G");
                        OldC2String = BitUtils.ToString(page, ref index);
                        if (OldC2String.Length == 0)
                            OldC2String = C2.ToString("G");
                        OldC3String = BitUtils.ToString(page, ref index);
                        if (OldC3String.Length == 0)
                            OldC3String = C3.ToString("G");
                            
                        LampStabilityCriteria = BitUtils.ToFloat(page, ref index);
                        SpectrometerShutterOpenLinearityCriteria = BitUtils.ToFloat(page, ref index);
                        // A criterion above 1 becomes 0.999, which is below the initial 0.9999.
                        if (SpectrometerShutterOpenLinearityCriteria > 1)
                            SpectrometerShutterOpenLinearityCriteria = 0.999f;
                        // Only this field has its own try block: a failure here sets
                        // RecordPrefixes to empty and decoding continues with the next field.
                        try
                        {
                            RecordPrefixes = BitUtils.ToString(page, ref index);
                        }
                        catch
                        {
                            RecordPrefixes = "";
                        }
                        SpectrometerShutterClosedLinearityCriteria = BitUtils.ToFloat(page, ref index);
                        if (SpectrometerShutterClosedLinearityCriteria > 1)
                            SpectrometerShutterClosedLinearityCriteria = 0.999f;
                        ShutterOpenDelay = BitUtils.ToUShort(page, ref index);
                        ShutterCloseDelay = BitUtils.ToUShort(page, ref index);
                        LampOnDelay = BitUtils.ToUShort(page, ref index);
                        LampOffDelay = BitUtils.ToUShort(page, ref index);

                        AutoIntTimeShutterClosedTargetSaturation = BitUtils.ToFloat(page, ref index);
                        if (AutoIntTimeShutterClosedTargetSaturation > 100 || AutoIntTimeShutterClosedTargetSaturation < 0)
                            AutoIntTimeShutterClosedTargetSaturation = 90f;
                        // Stored as a float by Save and truncated here. For example, 10.0 gives
                        // 10, and 80 is outside 6..74, so it is replaced by 10.
                        AutoIntTimeShutterClosedSampleCount = (int)(BitUtils.ToFloat(page, ref index));
                        if (AutoIntTimeShutterClosedSampleCount > 74 || AutoIntTimeShutterClosedSampleCount < 6)
                            AutoIntTimeShutterClosedSampleCount = 10;
                        // A closed-shutter minimum above 3000 is set to 3000, not to the initial
                        // 20. Stored values from 0 to 3000 are kept.
                        AutoIntTimeShutterClosedMinimum = BitUtils.ToUShort(page, ref index);
                        if (AutoIntTimeShutterClosedMinimum > 3000 || AutoIntTimeShutterClosedMinimum < 0)
                            AutoIntTimeShutterClosedMinimum = 3000;
                        AutoIntTimeShutterClosedMaximum = BitUtils.ToUShort(page, ref index);
                        if (AutoIntTimeShutterClosedMaximum > 30000 || AutoIntTimeShutterClosedMaximum < 0)
                            AutoIntTimeShutterClosedMaximum = 10000;
                        AutoIntTimeShutterOpenTargetSaturation = BitUtils.ToFloat(page, ref index);
                        if (AutoIntTimeShutterOpenTargetSaturation > 100 || AutoIntTimeShutterOpenTargetSaturation < 0)
                            AutoIntTimeShutterOpenTargetSaturation = 80f;
                        AutoIntTimeShutterOpenSampleCount = (int)(BitUtils.ToFloat(page, ref index));
                        if (AutoIntTimeShutterOpenSampleCount > 74 || AutoIntTimeShutterOpenSampleCount < 6)
                            AutoIntTimeShutterOpenSampleCount = 10;
                        AutoIntTimeShutterOpenMinimum = BitUtils.ToUShort(page, ref index);
                        if (AutoIntTimeShutterOpenMinimum > 10000 || AutoIntTimeShutterOpenMinimum < 0)
                            AutoIntTimeShutterOpenMinimum = 10000;
                        // The open-shutter limits work the same way: a minimum above 10000 becomes
                        // 10000, and a maximum above 30000 becomes 30000.
                        AutoIntTimeShutterOpenMaximum = BitUtils.ToUShort(page, ref index);
                        if (AutoIntTimeShutterOpenMaximum > 30000 || AutoIntTimeShutterOpenMaximum < 0)
                            AutoIntTimeShutterOpenMaximum = 30000;

                        // Stored timeouts are kept within 10..60: 0..9 become 10, and above 60
                        // become 60.
                        LampTimeout = BitUtils.ToUShort(page, ref index);
                        if (LampTimeout < 10)
                            LampTimeout = 10;
                        else if (LampTimeout > 60)
                            LampTimeout = 60;

                        TempAdjustedmentCoefficientA = BitUtils.ToFloat(page, ref index);
                        TempAdjustedmentCoefficientB = BitUtils.ToFloat(page, ref index);
                        TempAdjustedmentCoefficientD = BitUtils.ToFloat(page, ref index);
                        TempAdjustedmentCoefficientG = BitUtils.ToFloat(page, ref index);

                        // Any nonzero byte counts as true, so both 255 and 1 read as enabled.
                        OldBatteryTemperatureAdjustmentEnabled = (page[index] != 0);
                        index++;

                        OldReferenceVoltage = BitUtils.ToFloat(page, ref index);
                        // A reference voltage outside 2.0 to 4.0 becomes 3.3, not the initial
                        // 3.333.
                        if (OldReferenceVoltage < 2.0f || OldReferenceVoltage > 4.0f)
                            OldReferenceVoltage = 3.3f;

                        OldFirstSensorTempCorrection = BitUtils.ToFloat(page, ref index);
                        if (OldFirstSensorTempCorrection < 0f || OldFirstSensorTempCorrection > 2f)
                            OldFirstSensorTempCorrection = 1f;

                        VoltageCorrectionEnabled = (page[index] != 0);
                        index++;

                        OldLoggingEnabled = (page[index] != 0);
                        index++;

                        OldPowerSavingsEnabled = (page[index] != 0);
                        index++;

                        OldWatchdogEnabled = (page[index] != 0);
                        index++;

                        LotNumber = BitUtils.ToUShort(page, ref index);
                        SampleNumber = BitUtils.ToUShort(page, ref index);
                        IncrementLotEveryXSamples = BitUtils.ToUShort(page, ref index);
                        UseLotAndSampleAsMeasurementSuffix = (page[index] != 0);
                        index++;
                        // The stored byte is skipped and the flag is always set true, whatever
                        // Save wrote for it.
                        IncrementSampleAfterMeasurement = true;
                        index++;
                        DecrementSampleAfterDelete = (page[index] != 0);
                        index++;
                        // Adds back the one that Save subtracted.
                        ReferenceMode = (byte)(page[index] + 1);
                        index++;
                        TrainingSet_EstimateDarkClosedSpectra = (page[index] != 0);
                        index++;
                        TrainingSet_EstimateDarkOpenSpectra = (page[index] != 0);
                        index++;
                        // Values of 0 or above 255 become 4, so the count always ends up between 1
                        // and 255.
                        TrainingSet_ScansToAverage = (ushort)BitUtils.ToUShort(page, ref index);
                        if (TrainingSet_ScansToAverage == 0 || TrainingSet_ScansToAverage > 255)
                            TrainingSet_ScansToAverage = 4;

                        // Allowed from 0 to 10, a wider range than the first sensor's 0 to 2.
                        // Outside it, the value becomes 1.
                        OldSecondSensorTempCorrection = BitUtils.ToFloat(page, ref index);
                        if (OldSecondSensorTempCorrection < 0f || OldSecondSensorTempCorrection > 10f)
                            OldSecondSensorTempCorrection = 1f;

                        SpectrometerBaselineCorrection = (page[index] != 0);
                        index++;

                        // A notification byte above 2 becomes 1. The keypad byte above was capped
                        // at 3 instead.
                        if (page[index] > 2)
                            OldNotificationSounds = 1;
                        else
                            OldNotificationSounds = page[index];
                        index++;

                        C4 = BitUtils.ToFloat(page, ref index);
                        OldC4String = BitUtils.ToString(page, ref index);
                        if (OldC4String.Length == 0)
                            OldC4String = C4.ToString("G");

                        C5 = BitUtils.ToFloat(page, ref index);
                        OldC5String = BitUtils.ToString(page, ref index);
                        if (OldC5String.Length == 0)
                            OldC5String = C5.ToString("G");

                        // A backlight byte above 3 becomes 0, and a menu mode above 3 becomes
                        // standard. Values from 0 to 3 are kept for both.
                        if (page[index] > 3)
                            OldBacklightIntensity = 0;
                        else
                            OldBacklightIntensity = page[index];
                        index++;

                        if (page[index] > 3)
                            MenuMode = MENUMODE_STANDARD;
                        else
                            MenuMode = page[index];
                        index++;

                        OldSerialNumber = BitUtils.ToString(page, ref index);

                        // Only 0 and 1 are accepted for SkipPost; anything else becomes 0.
                        if (page[index] > 1)
                            SkipPost = 0;
                        else
                            SkipPost = page[index];
                        index++;

                        OldNetworkSSID = BitUtils.ToString(page, ref index);
                        OldNetworkKey = BitUtils.ToString(page, ref index);

                        // Runs only when every field decoded without an exception. It asks the
                        // .NET Micro Framework to collect garbage after the many temporary strings
                        // and arrays created here.
                        Debug.GC(true);
                    }
                    catch
                    {
                    }

                    // Applied after every header match, even after a failed decode. This way a
                    // blank or whitespace-only prefix or serial number always gets a fixed
                    // default.
                    if (RecordPrefix == null || RecordPrefix.Trim().Length == 0)
                        RecordPrefix = "UNTITLED";
                    if (OldSerialNumber == null || OldSerialNumber.Trim().Length == 0)
                        OldSerialNumber = "75X-000-000000";
                }
            }
            // Flags an error when all four text forms still equal their initial values. That
            // happens when no page was decoded, or the page held exactly those strings. For
            // example, a Reset followed by a load with untouched fields sets the flag.
            if (OldC0String == "300" && OldC1String == "3.3" && OldC2String == "0.0" && OldC3String == "0.0")
            {
                ErrorLoadingSettings = true;
            }
            else
                ErrorLoadingSettings = false;


        }
        #endregion
        #endregion
    }
}
