using Xunit;

namespace Tests
{
    public class SetupTests
    {
        static void OpenAdvanced(Device device)
        {
            MenuTests.OpenSetup(device);
            device.Choose("Factory Setup");
            // 0000 becomes 1111, then Right past the end enters it.
            device.Press("urur" + "urur");
            device.Press("rr", "UI.Menus.Setup.Advanced.Menu");
        }

        [Fact]
        public void GpsStatusShowsTheReceiversPosition()
        {
            using (var device = new Device("gps_latitude=-33.8688", "gps_longitude=151.2093"))
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("GPS Receiver");
                device.Choose("View Status");
                device.Until(() => Core.Hardware.GPS.Fix && Core.Hardware.GPS.Satellites == 8);
                Assert.Equal(-33.8688, device.Get<float>(() => Core.Hardware.GPS.Latitude), 3);
                Assert.Equal(151.2093, device.Get<float>(() => Core.Hardware.GPS.Longitude), 3);
                device.Press("l", "UI.Menus.Setup.GPSReceiver.Menu");
                Assert.Null(device.Get<object>(() => UI.Menus.Setup.GPSReceiver.ViewStatus.Menu.gpsThread));
            }
        }

        [Fact]
        public void AWirelessNetworkIsJoinedWithTheRightKeyOnly()
        {
            // The key prompt starts from the last key kept, "abc" on a new device.
            using (var device = new Device("wifi_networks=Orchard:abc:-55;Packhouse:xyz:-70"))
            {
                device.PowerOn();
                MenuTests.OpenSetup(device);
                device.Choose("Wireless Network");
                device.Choose("Wifi State (Disabled)");
                device.Choose("Enabled");
                Assert.True(device.Get<bool>(() => Core.Hardware.Esp32.Enabled));
                device.Choose("Networks");
                device.Until(() => Harness.Menu() == "UI.Menus.Setup.Wifi.Networks.Menu");
                Assert.Equal(new[] { "Orchard (-55dB)", "Packhouse (-70dB)" }, device.Get<string[]>(() => Harness.MenuItems()));

                device.Choose("Packhouse (-70dB)");
                device.Press("rrrr");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                // A wrong key is said so, and the prompt stays for another try.
                device.Press("r", "Core.UI.GenericTextInput");
                Assert.Equal("NotSet", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                device.Press("llll", "UI.Menus.Setup.Wifi.Networks.Menu");

                device.Choose("Orchard (-55dB)");
                device.Press("rrrr");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r", "UI.Menus.Setup.Wifi.Menu");
                Assert.Equal("Orchard", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                device.Restart();
                Assert.Equal("Orchard", device.Get<string>(() => Core.Hardware.Esp32.SSID));
                Assert.True(device.Get<bool>(() => Core.Hardware.Esp32.Enabled));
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
                device.Press("rrrrr");
                Assert.Equal("Core.UI.GenericTextInput", device.Menu);
                device.Press("lllll", "UI.Menus.Setup.Menu");
                Assert.False(device.Get<bool>(() => Harness.Field("UI.Menus.Setup.Menu", "enteredPasscode")));
                device.Choose("Factory Setup");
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
                device.Press("r");
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r", "UI.Menus.Setup.Advanced.Menu");
                device.Choose("Power Savings");
                device.Choose("Enabled");
                Assert.True(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
                device.Restart();
                Assert.True(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
                OpenAdvanced(device);
                device.Choose("Factory Reset");
                device.Press("r");
                // The reset ends with a message and shuts the device down.
                device.Until(() => Core.Environment.KeyPad.OnlyAllowPower);
                device.Press("r");
                device.WaitPoweredOff();

                device.PowerOn();
                Assert.False(device.Get<bool>(() => Core.Hardware.Device.PowerSavingsEnabled));
            }
        }
    }
}
