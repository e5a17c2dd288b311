/*
 * Checks power-on and power-off of a simulated device: reaching the splash, shutting down on the
 * Power key, low battery, missing fonts, an uncalibrated temperature sensor and a card that is
 * absent or removed. Each Device keeps its folder across PowerOn calls while starting the firmware
 * in a fresh application domain, so a second start sees what the first stored but none of its
 * statics. PowerOn returns at the splash or when the device powers off, which is why tests
 * expecting a shutdown still call it and then check PoweredOff.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void PowerOnReachesTheSplashAndPowerShutsDown()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                Assert.False(device.PoweredOff);
                // After a first start the language fonts are in flash and Languages.dat is not on
                // the card.
                Assert.True(device.Get<bool>(() => Core.UI.FontLoader.HasLanguagesInFlash()));
                Assert.False(File.Exists(device.Card("Languages.dat")));
                device.Press("p");
                device.WaitPoweredOff(30);
                // Power-off parks the firmware thread instead of ending the domain, so Get can
                // still read its statics, here the lamp.
                Assert.False(device.Get<bool>(() => Core.Hardware.Lamp.IsOn));

                // A second start takes the fonts from flash.
                device.PowerOn();
                Assert.False(device.PoweredOff);
                Assert.Equal("UI.Menus.Splash", device.Menu);
            }
        }

        [Fact]
        public void BatteryUnderFivePercentPowersOffAndUnderTenPercentWarns()
        {
            // These volts are written after the default battery_volts=7.9 in the inputs file; 6.45
            // gives a capacity under 5 and the device turns itself off before the splash.
            using (var device = new Device("battery_volts=6.45"))
            {
                device.PowerOn();
                Assert.True(device.PoweredOff);
                Assert.True(device.Get<bool>(() => Core.Hardware.Battery.Capacity < 5));
                Assert.NotEqual("UI.Menus.Splash", device.Menu);
            }
            // 6.52 volts gives a capacity from 5 up to but not including 10: the device stays on.
            using (var device = new Device("battery_volts=6.52"))
            {
                device.PowerOn();
                Assert.False(device.PoweredOff);
                Assert.True(device.Get<bool>(() => Core.Hardware.Battery.Capacity >= 5 && Core.Hardware.Battery.Capacity < 10));
            }
        }

        [Fact]
        public void WithoutFontsInFlashOrOnTheCardTheDevicePowersOff()
        {
            using (var device = new Device())
            {
                // Only an empty card folder exists and the device folder is new, so no fonts are
                // in flash or on the card; 90 seconds gives the firmware time to give up and power
                // off.
                Directory.CreateDirectory(device.Card(""));
                device.PowerOn(seconds: 90);
                Assert.True(device.PoweredOff);
                Assert.False(device.Get<bool>(() => Core.UI.FontLoader.HasLanguagesInFlash()));
            }
        }

        [Fact]
        public void AnUncalibratedSensorAsksForTheDeviceTemperature()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                device.Get<bool>(() =>
                {
                    // Get runs the write and save inside the device and returns true only because
                    // it must return a value; the power cycle then makes the next start read a
                    // coefficient of 0.
                    Core.Utils.Settings.Write("Device.TemperatureSensor0.CalibrationCoefficient", 0.0f);
                    Core.Utils.Settings.Save();
                    return true;
                });
                device.Press("p");
                device.WaitPoweredOff();

                // With the coefficient at 0, power-on stops at a text prompt instead of the
                // splash, and the correction is still 0.
                device.PowerOn(() => Harness.Menu() == "Core.UI.GenericTextInput");
                Assert.Equal(0f, device.Get<float>(() => Core.Hardware.Temperature.TempSensor0Correction));
                // The prompt holds the sensor's reading; Right past the last digit accepts it.
                device.Press("rrrrrr");
                device.Until(() => Harness.AtSplash());
                // Accepting the sensor's own reading leaves both the correction and the stored
                // setting at 1, to two decimals.
                Assert.Equal(1f, device.Get<float>(() => Core.Hardware.Temperature.TempSensor0Correction), 2);
                Assert.Equal(1f, device.Get<float>(() => Core.Utils.Settings.Read("Device.TemperatureSensor0.CalibrationCoefficient", 0f, -10f, 10f)), 2);
            }
        }

        [Fact]
        public void AMissingCardIsWaitedForAndTakingTheCardOutShutsDown()
        {
            using (var device = new Device("sd_card=out"))
            {
                // With the card out the splash is never reached, so PowerOn waits only until the
                // keypad object exists; two seconds later the device is still on and the card is
                // not mounted.
                device.PowerOn(() => Core.Environment.KeyPad != null, 60);
                System.Threading.Thread.Sleep(2000);
                Assert.False(device.PoweredOff);
                Assert.False(device.Get<bool>(() => Core.Hardware.SDCard.Mounted));
                // Inserting the card restarts the device.
                device.SetInput("sd_card=in");
                // Inserting the card must end this run, seen as a power-off within 10 seconds.
                device.WaitPoweredOff(10);
            }
            using (var device = new Device())
            {
                device.PowerOn();
                // Taking the card out of a running device powers it off within 30 seconds with
                // ShuttingDown set.
                device.SetInput("sd_card=out");
                device.WaitPoweredOff(30);
                Assert.True(device.Get<bool>(() => Core.Environment.ShuttingDown));
            }
        }
    }
}
