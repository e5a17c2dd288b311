/*
 * Drives a simulated device through loading the DisplayTest app and taking measurements, then
 * checks the records, lot statistics and log left on the card. The static helpers chain together:
 * LoadApp goes from the splash to a main menu with the app loaded, OpenApp powers on first and
 * steps Left into the app's own screen, and Measure saves from there; other test classes reuse
 * them. FirstRecord, RecordLatitude, LongTagsLatitude and ModelDM run inside the device through
 * Device.Get, which needs lambdas that capture nothing, so they take no arguments and read
 * firmware statics directly.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        /// <summary>
        /// Card-relative path of the app's data folder, with forward slashes for Device.Card on the
        /// host; inside the device the same folder is LotUtils.Root, which the first test expects
        /// to be \SD\Apps\DisplayTest\Data\.
        /// </summary>
        public const string Data = "Apps/DisplayTest/Data/";

        /// <summary>From the splash: Load Application, the first app on the card.</summary>
        public static void LoadApp(Device device)
        {
            device.Press("r", "UI.Menus.MainMenu");
            device.Choose("Load Application");
            Assert.Equal("UI.Menus.Apps.Menu", device.Menu);
            // Right picks the first app in the list, and waiting for the main menu lets loading
            // finish before the caller goes on.
            device.Press("r", "UI.Menus.MainMenu");
        }

        /// <summary>Powers on, loads the app and goes to its bin screen.</summary>
        public static void OpenApp(Device device)
        {
            device.PowerOn();
            LoadApp(device);
            // Left from the main menu, once an app is loaded, leads to the app's nested
            // SplashAppMenu, where Measure expects to start.
            device.Press("l", "F75XDeviceApp.CustomAppCode+SplashAppMenu");
        }

        /// <summary>Save, then wait until the app's bin screen takes the keys again.</summary>
        public static void Measure(Device device)
        {
            device.Press("s");
            // The menu check alone would pass at once, since saving starts from this same screen;
            // also waiting for handlingKeyDown to clear holds off until the firmware is done with
            // the key. The limit is 120 seconds, not Until's default of 60.
            device.Until(() => Harness.Menu() == "F75XDeviceApp.CustomAppCode+SplashAppMenu" && !Core.Environment.handlingKeyDown, 120);
        }

        /// <summary>
        /// Takes whichever .f750dat file Directory.GetFiles lists first in SIDE001 and reads it
        /// into a measurement made by the current app, so the record has that app's type and
        /// fields. Paths use backslashes to match LotUtils.Root; with no such file, First throws
        /// InvalidOperationException.
        /// </summary>
        static Common.Measurement FirstRecord()
        {
            string file = Directory.GetFiles(Core.Utils.LotUtils.Root + @"BIN001\FRUIT001\SIDE001").First(f => f.EndsWith(".f750dat"));
            Common.Measurement record = Core.Environment.CurrentApp.CreateMeasurement();
            record.FromBytes(File.ReadAllBytes(file));
            return record;
        }

        public static object RecordLatitude()
        {
            Common.Measurement record = FirstRecord();
            // Latitude is read by reflection from the record's runtime type, so this works only
            // while that type has a public field of that name; the tests compare it with the
            // gps_latitude of 37.7749 that Device writes into the inputs.
            return record.GetType().GetField("Latitude").GetValue(record);
        }

        /// <summary>A saved record with tags of 300 bytes, written and read back: its latitude.</summary>
        public static object LongTagsLatitude()
        {
            Common.Measurement record = FirstRecord();
            // 300 is more than 255, the largest count one byte holds; the record is written to
            // memory and read back into itself, so the latitude returned shows whether the fields
            // after the tags survived the round trip.
            record.Tags = new string('t', 300);
            var stream = new MemoryStream();
            record.ToStream(stream);
            record.FromBytes(stream.ToArray());
            return record.GetType().GetField("Latitude").GetValue(record);
        }

        /// <summary>The DM that the app's PLS model gives for a saved record, worked out again from its spectra.</summary>
        public static object ModelDM()
        {
            Common.App app = Core.Environment.CurrentApp;
            Common.Measurement record = FirstRecord();
            // Rebuilds the spectra from the saved record and reruns the app's predictions on them,
            // overwriting PredictionValues; entry 0 belongs to the first model, which the loading
            // test expects to be named DM.
            app.BuildSpectra(record);
            app.SetPredictions(record);
            return ((float[])record.GetType().GetField("PredictionValues").GetValue(record))[0];
        }

        [Fact]
        public void LoadAppLoadsThePlugInAndTheMainMenuOffersItsItems()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                LoadApp(device);
                // Each Get evaluates inside the device, so these read the firmware's own statics
                // after loading: the app class, its data root, its first model and the main menu
                // entries.
                Assert.Equal("F75XDeviceApp.CustomAppCode", device.Get<string>(() => Core.Environment.CurrentApp.GetType().FullName));
                Assert.Equal(@"\SD\Apps\DisplayTest\Data\", device.Get<string>(() => Core.Utils.LotUtils.Root));
                Assert.Equal("DM", device.Get<string>(() => Core.Environment.CurrentApp.Models[0].Name));
                Assert.Equal(new[] { "Measurement Options", "Browse Measurements", "Device Setup" }, device.Get<string[]>(() => Harness.MenuItems()));
                // Left must still reach the app's screen, showing that the main menu keeps taking
                // keys after loading.
                device.Press("l", "F75XDeviceApp.CustomAppCode+SplashAppMenu");
            }
        }

        [Fact]
        public void AMeasurementSavesARecordWhoseDMIsThePLSModelOfItsSpectra()
        {
            using (var device = new Device())
            {
                OpenApp(device);
                Measure(device);

                // Card maps the card-relative path into the device folder on the host, so the
                // files are counted straight from disk.
                string side = device.Card(Data + "BIN001/FRUIT001/SIDE001/");
                // A steady side takes the three readings in one go.
                Assert.Equal(3, Directory.GetFiles(side, "*.f750dat").Length);
                // dm is worked out again inside the device from the first record's spectra; the
                // stats use the same backslash path form as LotUtils.Root.
                float dm = device.Get<float>(() => ModelDM());
                float average = device.Get<float>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001\FRUIT001\SIDE001", 1).Avg);
                // Precision 3 rounds both values to three decimals before comparing them.
                Assert.Equal(dm, average, 3);
                // All three records sit under BIN001, so the bin's count is also 3.
                Assert.Equal(3, device.Get<int>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001", 0).RecordCount));
                string[] log = File.ReadAllLines(device.Card(Data + "DisplayTest_AppLog.txt"));
                // After one measurement the log holds four lines; its second ends with a tab and
                // dm in two decimals with invariant formatting, so 23.456 would appear as 23.46.
                Assert.Equal(4, log.Length);
                Assert.EndsWith("\t" + dm.ToString("F2", System.Globalization.CultureInfo.InvariantCulture), log[1]);
                Assert.Equal(37.7749, device.Get<float>(() => RecordLatitude()), 3);
                // Tags longer than the one-byte length keep the fields after them in step.
                Assert.Equal(37.7749, device.Get<float>(() => LongTagsLatitude()), 3);

                // Another sample, on the next side, gives another value.
                device.SetInput("sample=" + string.Join(",", Enumerable.Range(0, 256).Select(i => (0.2 + 0.6 * i / 255.0 + 0.05 * System.Math.Sin(i / 9.0)).ToString(System.Globalization.CultureInfo.InvariantCulture))));
                // The sample set just before holds 256 values running from 0.2 at i = 0 to about
                // 0.8 at i = 255 with a 0.05 sine ripple, in place of the default 0.5; this save
                // lands in SIDE002 with three records of its own.
                Measure(device);
                Assert.Equal(3, Directory.GetFiles(device.Card(Data + "BIN001/FRUIT001/SIDE002/"), "*.f750dat").Length);
                float other = device.Get<float>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001\FRUIT001\SIDE002", 1).Avg);
                // Precision 1 rounds to one decimal, so the two averages must differ by enough to
                // change that rounding.
                Assert.NotEqual(dm, other, 1);
            }
        }

        [Fact]
        public void LeftRemovesTheLastMeasuredSideWithItsStatisticsAndLog()
        {
            using (var device = new Device())
            {
                OpenApp(device);
                Measure(device);
                // Left on the app's screen right after a measurement removes that side; the wait
                // reuses Measure's condition with Until's default 60 seconds.
                device.Press("l");
                device.Until(() => Harness.Menu() == "F75XDeviceApp.CustomAppCode+SplashAppMenu" && !Core.Environment.handlingKeyDown);
                Assert.False(Directory.Exists(device.Card(Data + "BIN001/FRUIT001/SIDE001")));
                Assert.Equal(0, device.Get<int>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001", 0).RecordCount));
                // The log drops from the four lines a measurement leaves to one.
                Assert.Single(File.ReadAllLines(device.Card(Data + "DisplayTest_AppLog.txt")));
            }
        }

        [Fact]
        public void AFailedCollectionLeavesNoRecord()
        {
            using (var device = new Device())
            {
                OpenApp(device);
                // The spectrometer's reading buffer gone: reading it fails.
                device.Get<bool>(() => (Core.Hardware.Spectrometer.LastSpectra = null) == null);
                // Get served only to run the assignment inside the device; its result is ignored.
                // After Save, the wait is for the keypad to allow only Power, and Right then goes
                // to the firmware's splash rather than the app's screen.
                device.Press("s");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r", "UI.Menus.Splash");
                // Afterwards no record may remain anywhere on the card, the lamp must be off and
                // the app must not have been asked to leave its menu.
                Assert.Empty(Directory.GetFiles(device.Card(Data), "*.f750dat", SearchOption.AllDirectories));
                Assert.False(device.Get<bool>(() => Core.Hardware.Lamp.IsOn));
                Assert.False(device.Get<bool>(() => Core.Environment.CurrentApp.ExitAppMenu));
            }
        }
    }
}
