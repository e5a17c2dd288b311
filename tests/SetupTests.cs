/*
 * Drives a simulated device through the Setup menus by key presses and checks hardware state and
 * stored settings, often again after a restart. Each test builds a Device, sometimes with option
 * strings that shape the simulated hardware, powers it on and opens Setup. It then moves with
 * Choose and Press and reads or waits on values through Get and Until, whose lambdas run against
 * the device. The helpers either reach the passcode-guarded Advanced menu or work out the Up
 * presses that dial a value into a prompt from what the prompt shows.
 */
using System;
using Xunit;

namespace Tests
{
    public class SetupTests
    {
        /// <summary>
        /// Leaves the device on the Advanced menu; it must already be powered on, and the final
        /// Press fails if the passcode is not taken.
        /// </summary>
        static void OpenAdvanced(Device device)
        {
            MenuTests.OpenSetup(device);
            device.Choose("Factory Setup");
            // 0000 becomes 1111, then Right past the end enters it.
            device.Press("urur" + "urur");
            // The second argument names the menu expected once the keys are pressed.
            device.Press("rr", "UI.Menus.Setup.Advanced.Menu");
        }

        [Fact]
        public void GpsStatusShowsTheReceiversPosition()
        {
            // The options place the simulated receiver; the test then expects that position back.
            using (var device = new Device("gps_latitude=-33.8688", "gps_longitude=151.2093"))
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("GPS Receiver");
                device.Choose("View Status");
                // The fix arrives while the status screen runs, so the test waits instead of
                // reading at once.
                device.Until(() => Core.Hardware.GPS.Fix && Core.Hardware.GPS.Satellites == 8);
                // Compared to three decimal places, since the position is read back as a float.
                Assert.Equal(-33.8688, device.Get<float>(() => Core.Hardware.GPS.Latitude), 3);
                Assert.Equal(151.2093, device.Get<float>(() => Core.Hardware.GPS.Longitude), 3);
                device.Press("l", "UI.Menus.Setup.GPSReceiver.Menu");
                // Leaving the status screen must clear gpsThread, so nothing keeps polling the
                // receiver.
                Assert.Null(device.Get<object>(() => UI.Menus.Setup.GPSReceiver.ViewStatus.Menu.gpsThread));
            }
        }

        [Fact]
        public void AWirelessNetworkIsJoinedWithTheRightKeyOnly()
        {
            // The key prompt starts from the last key kept, "abc" on a new device. A name of 11
            // characters is listed too.
            using (var device = new Device("wifi_networks=Orchard:abc:-55;Packhouse:xyz:-70;EastOrchard:k:-80"))
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("Wireless Network");
                device.Choose("Wifi State (Disabled)");
                device.Choose("Enabled");
                Assert.True(device.Get<bool>(() => Core.Hardware.Esp32.Enabled));
                device.Choose("Networks");
                device.Until(() => Harness.Menu() == "UI.Menus.Setup.Wifi.Networks.Menu");
                // Each option entry reads name:key:signal, and the list keeps that order with the
                // signal appended in dB.
                Assert.Equal(new[] { "Orchard (-55dB)", "Packhouse (-70dB)", "EastOrchard (-80dB)" }, device.Get<string[]>(() => Harness.MenuItems()));

                device.Choose("Packhouse (-70dB)");
                // Rights accept the prompt's characters as shown, so the key tried is "abc", which
                // is wrong for Packhouse.
                device.Press("rrrr");
                // The result message holds every key but power until it is dismissed.
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                // A wrong key is said so, and the prompt stays for another try.
                device.Press("r", "Core.UI.GenericTextInput");
                // A failed join leaves the SSID at NotSet.
                Assert.Equal("NotSet", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                device.Press("llll", "UI.Menus.Setup.Wifi.Networks.Menu");

                device.Choose("Orchard (-55dB)");
                device.Press("rrrr");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                // Accepting "abc" on Orchard succeeds, and dismissing the message returns to the
                // Wifi menu.
                device.Press("r", "UI.Menus.Setup.Wifi.Menu");
                Assert.Equal("Orchard", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                // The network and the enabled state must survive a restart, so both are stored.
                device.Restart();
                Assert.Equal("Orchard", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                Assert.True(device.Get<bool>(() => Core.Hardware.Esp32.Enabled));
            }
        }

        /// <summary>From the first character shown, Up through chars to each one of value, then Right.</summary>
        static void Enter(Device device, char[] shown, string value, string chars)
        {
            // For each position, Ups wrap around chars from the shown character to the wanted one.
            // With "0123456789", shown '7' and wanted '2' give (2 - 7 + 10) % 10 = 5 Ups. Adding
            // chars.Length keeps the sum from going negative, since C# % keeps the sign. Every
            // character in value and at the same positions in shown must be in chars, and shown
            // must be at least as long as value.
            for (int i = 0; i < value.Length; i++)
                device.Press(new string('u', (chars.IndexOf(value[i]) - chars.IndexOf(shown[i]) + chars.Length) % chars.Length) + "r");
        }

        static void EnterDate(Device device, string digits)
        {
            // Starts from SetDate's private Value field, so the Ups count from the digits the
            // screen holds.
            Enter(device, device.Get<char[]>(() => Harness.Field("UI.Menus.Setup.SetDate", "Value")), digits, "0123456789");
        }

        static void EnterNumber(Device device, string value)
        {
            // The cast needs a number prompt to be the current menu; '.' lets decimals be dialed.
            Enter(device, device.Get<char[]>(() => ((Core.Screens.GenericDataInput)Core.UI.MenuController.CurrentMenu).Word), value, "0123456789.");
        }

        [Fact]
        public void ADateSetInSetupIsTheDeviceClockAfterARestartToo()
        {
            // Without a fix the receiver gives no time to take the clock over.
            using (var device = new Device("gps_fix=no"))
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("Date and time");
                // The twelve digits read month, day, year, hour and minute, as "010220301020"
                // gives 2030-01-02 10:20.
                string now = new string(device.Get<char[]>(() => Harness.Field("UI.Menus.Setup.SetDate", "Value")));
                // Month 13 is refused and changes nothing; Left goes back to the last digit.
                EnterDate(device, "13" + now.Substring(2));
                Assert.True(device.Get<bool>(() => Harness.Field("UI.Menus.Setup.SetDate", "ErrorShown")));
                // The refused date must not reach the clock.
                Assert.NotEqual(2030, device.Get<DateTime>(() => DateTime.Now).Year);
                // Twelve Lefts, one per digit, to start the next entry from the first.
                device.Press("llllllllllll");

                EnterDate(device, "010220301020");
                device.Until(() => Harness.Menu() == "UI.Menus.Setup.Menu");
                DateTime set = new DateTime(2030, 1, 2, 10, 20, 0);
                // Three minutes allow for the time that passes while the test runs.
                Assert.InRange(device.Get<DateTime>(() => DateTime.Now), set, set.AddMinutes(3));
                device.Restart();
                Assert.InRange(device.Get<DateTime>(() => DateTime.Now), set, set.AddMinutes(3));
            }
        }

        /// <summary>The mean count of the 256 pixels in a 10 s scan, as the DAC offset sweep takes it.</summary>
        public static object MeanCount()
        {
            Core.Hardware.Spectrometer.Read(10.0f, 10);
            float sum = 0;
            foreach (float count in Core.Hardware.Spectrometer.LastSpectra) sum += count;
            // Divides by a fixed 256, the pixel count, not by the array's length.
            return sum / 256;
        }

        [Fact]
        public void TheDacOffsetSweepStoresTheOffsetThatReachesATargetCount()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenAdvanced(device);
                device.Choose("Spectrometer");
                device.Choose("Spectrometer DAC Offset");
                // Dials a target mean count of 30000.
                EnterNumber(device, "30000");
                device.Press("r", "UI.Menus.Setup.Advanced.Spectrometer.Menu");
                float offset = device.Get<float>(() => Core.Utils.Settings.Read("Device.Spectrometer.DACOffset", 0f, 0f, 1f));
                // An offset at either end of 0 to 1 would mean the sweep did not settle.
                Assert.InRange(offset, 0.01f, 0.99f);
                // A fresh scan at the stored offset must land within 100 counts of the target.
                Assert.InRange(device.Get<float>(() => MeanCount()), 29900f, 30100f);

                // The C1 prompt starts from the working coefficient, 3.3, and keeps it when accepted.
                device.Choose("Spectrometer Pixel Coefficients");
                device.Choose("C1");
                Assert.Equal("3.3", new string(device.Get<char[]>(() => ((Core.Screens.GenericDataInput)Core.UI.MenuController.CurrentMenu).Word)));
                // Three Rights pass over "3.3", and the fourth accepts it unchanged.
                device.Press("rrrr", "UI.Menus.Setup.Advanced.Spectrometer.PixelCoefficients");
                Assert.Equal(3.3f, device.Get<float>(() => Core.Utils.Settings.Read("Device.Spectrometer.C1", 0f, -1000f, 1000f)));
                device.Press("l", "UI.Menus.Setup.Advanced.Spectrometer.Menu");

                // A count that no offset reaches stores nothing, and the prompt stays.
                device.Choose("Spectrometer DAC Offset");
                EnterNumber(device, "70000");
                device.Press("r");
                Assert.Equal("Core.UI.GenericTextInput", device.Menu);
                device.Press("llllll", "UI.Menus.Setup.Advanced.Spectrometer.Menu");
                device.Restart();
                // The refused target leaves the earlier offset stored, and it survives the
                // restart.
                Assert.Equal(offset, device.Get<float>(() => Core.Utils.Settings.Read("Device.Spectrometer.DACOffset", 0f, 0f, 1f)));
                Assert.InRange(device.Get<float>(() => MeanCount()), 29900f, 30100f);
            }
        }

        [Fact]
        public void FactorySetupTakesPasscode1111Only()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("Factory Setup");
                // Five Rights accept 0000, which is refused.
                device.Press("rrrrr");
                Assert.Equal("Core.UI.GenericTextInput", device.Menu);
                device.Press("lllll", "UI.Menus.Setup.Menu");
                // A refused passcode must not leave the menu open to a later visit.
                Assert.False(device.Get<bool>(() => Harness.Field("UI.Menus.Setup.Menu", "enteredPasscode")));
                device.Choose("Factory Setup");
                // Each "ur" raises one digit from 0 to 1 and moves to the next.
                device.Press("urururur");
                device.Press("rr", "UI.Menus.Setup.Advanced.Menu");
            }
        }

        [Fact]
        public void AnAdvancedSettingIsKeptAndFactoryResetRestoresTheDefaults()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenAdvanced(device);
                device.Choose("Set Factory Defaults");
                // Confirms, then waits on the message that blocks every key but power.
                device.Press("r");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r", "UI.Menus.Setup.Advanced.Menu");
                device.Choose("Power Savings");
                device.Choose("Enabled");
                // The setting is checked live, then again after a restart to prove it is stored.
                Assert.True(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
                device.Restart();
                Assert.True(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
                OpenAdvanced(device);
                device.Choose("Factory Reset");
                device.Press("r");
                // The reset ends with a message and shuts the device down.
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r");
                // The shutdown is part of the reset, so the test waits for it rather than
                // restarting.
                device.WaitPoweredOff();

                device.PowerOn();
                // After the reset, power savings is back to disabled.
                Assert.False(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
            }
        }
    }
}
