/*
 * Checks the measurement browser and manual lot entry of the DisplayTest app, reusing AppTests to
 * open the app and save three records in BIN001\FRUIT001\SIDE001. The tests walk into the browser
 * with Right, act on a record through its generic menu, and then check the card files, lot
 * statistics, log and the browser's current position.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class BrowseTests
    {
        [Fact]
        public void DeletingARecordUpdatesItsLotStatisticsLogAndCount()
        {
            using (var device = new Device())
            {
                AppTests.OpenApp(device);
                AppTests.Measure(device);
                string side = device.Card(AppTests.Data + "BIN001/FRUIT001/SIDE001/");

                device.Press("r", "UI.Menus.MainMenu");
                device.Choose("Browse Measurements");
                Assert.Equal("UI.Menus.Lots.Browse", device.Menu);
                // Three Rights go down to the side, where the list holds the three records just
                // saved.
                device.Press("rrr");
                // In the side: its three records, newest first.
                Assert.Equal(3, device.Get<string[]>(() => Harness.MenuItems()).Length);
                // Right on the highlighted record opens its menu of actions.
                device.Press("r", "Core.UI.GenericMenu");
                device.Choose("Delete Measurement");
                // The wait for IgnoreKeys marks that the delete has been taken up; Right then
                // leads back to the browser.
                device.Until(() => Core.Environment.KeyPad.IgnoreKeys);
                device.Press("r", "UI.Menus.Lots.Browse");

                // One delete removes one file and updates the side's count, the bin's count at the
                // other GetStats level and the log, which goes from four lines to three.
                Assert.Equal(2, Directory.GetFiles(side, "*.f750dat").Length);
                Assert.Equal(2, device.Get<int>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001\FRUIT001\SIDE001", 0).RecordCount));
                Assert.Equal(2, device.Get<int>(() => Core.Utils.LotUtils.GetStats(Core.Utils.LotUtils.Root + @"BIN001", 1).RecordCount));
                Assert.Equal(3, File.ReadAllLines(device.Card(AppTests.Data + "DisplayTest_AppLog.txt")).Length);
                // Back in the browser at the record's lot, drawn with its two records.
                Assert.EndsWith("SIDE001", device.Get<string>(() => Core.Environment.CurrentFile));

                // Two Rights from where the delete left the browser reach a record's menu again;
                // after the details screen, CurrentLot is the side, relative to the root and
                // ending in a backslash.
                device.Press("r");
                device.Press("r", "Core.UI.GenericMenu");
                device.Choose("Measurement Details");
                device.Until(() => Core.Environment.KeyPad.IgnoreKeys);
                device.Press("r", "UI.Menus.Lots.Browse");
                Assert.Equal(@"BIN001\FRUIT001\SIDE001\", device.Get<string>(() => Core.Environment.CurrentLot));

                // Left at the root goes back to the main menu, where the keys still work.
                for (int i = 0; i < 4 && device.Menu != "UI.Menus.MainMenu"; i++)
                    device.Press("l");
                // The loop stops at the main menu after at most four Lefts; one more Left reaching
                // the app's screen shows the keys still work.
                Assert.Equal("UI.Menus.MainMenu", device.Menu);
                device.Press("l", "F75XDeviceApp.CustomAppCode+SplashAppMenu");
            }
        }

        [Fact]
        public void RecordsNumberedZeroOrTwiceAreAllListed()
        {
            using (var device = new Device())
            {
                AppTests.OpenApp(device);
                AppTests.Measure(device);
                string side = device.Card(AppTests.Data + "BIN001/FRUIT001/SIDE001/");
                // Copies of M_001 under M_000 and M_01 add a record numbered zero and a second
                // record numbered one.
                File.Copy(side + "M_001.f750dat", side + "M_000.f750dat");
                File.Copy(side + "M_001.f750dat", side + "M_01.f750dat");

                device.Press("r", "UI.Menus.MainMenu");
                device.Choose("Browse Measurements");
                device.Press("rrr");
                string[] items = device.Get<string[]>(() => Harness.MenuItems());
                // All five files are listed, in upper case; only the last two places are checked,
                // M_001 and then M_000, so the lowest number comes last.
                Assert.Equal(5, items.Length);
                Assert.EndsWith("M_001.F750DAT", items[3]);
                Assert.EndsWith("M_000.F750DAT", items[4]);
            }
        }

        [Fact]
        public void ALotEnteredInMeasurementOptionsTakesTheNextMeasurement()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                AppTests.LoadApp(device);
                device.Choose("Measurement Options");
                device.Until(() => Harness.Menu() == "Core.UI.GenericMenu");
                device.Choose("Change Lot #");
                // The lot menu is recognized by its three entries, and the prompt by its type
                // name; waiting for each keeps keys from reaching the screen before.
                device.Until(() => Harness.MenuItems().Length == 3);
                device.Choose("Enter lot manually");
                device.Until(() => Harness.Menu() == "Core.UI.GenericTextInput");
                // \BIN001\FRUIT001\SIDE001 becomes \BIN002\FRUIT001\SIDE001.
                device.Press("rrrrrru");
                // These Rights run past the last character, which accepts the lot and returns to
                // the main menu; the lot is then stored, with a leading backslash, in the app's
                // DefaultLot.txt setting on the card.
                device.Press("rrrrrrrrrrrrrrrrrrr", "UI.Menus.MainMenu");
                Assert.Equal(@"\BIN002\FRUIT001\SIDE001", File.ReadAllText(device.Card("Apps/DisplayTest/Settings/DisplayTest.DefaultLot.txt")));

                AppTests.Measure(device);
                // The next save follows the new lot: its three records are in BIN002.
                Assert.Equal(3, Directory.GetFiles(device.Card(AppTests.Data + "BIN002/FRUIT001/SIDE001/"), "*.f750dat").Length);
            }
        }
    }
}
