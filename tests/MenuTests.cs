/*
 * Checks the Device Setup screens reached from the main menu: the list of entries, keypad and
 * notification sounds, backlight level, language and date entry. OpenSetup goes from the splash to
 * the setup list, and choosing a value on these screens returns to that list, so one setting can
 * follow another. Settings are checked through firmware statics read with Device.Get, and Restart
 * powers off and on again to show that they were stored, since the new application domain starts
 * without the old statics.
 */
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        internal static void OpenSetup(Device device)
        {
            // Right from the splash opens the main menu; Choose then opens setup, and the name
            // check confirms the screen.
            device.Press("r", "UI.Menus.MainMenu");
            device.Choose("Device Setup");
            Assert.Equal("UI.Menus.Setup.Menu", device.Menu);
        }

        [Fact]
        public void RightOpensTheMainMenuAndSetupScreensAndLeftGoesBack()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenSetup(device);
                Assert.Equal(new[] { "GPS Receiver", "Wireless Network", "Date and time", "Keypad Sounds", "Notification Sounds", "Backlight Intensity", "Language", "Factory Setup" },
                    device.Get<string[]>(() => Harness.MenuItems()));
                device.Choose("Keypad Sounds");
                Assert.Equal("UI.Menus.Setup.KeypadSounds", device.Menu);
                // Left steps back one screen at a time: the sounds screen, the setup list, then
                // the main menu.
                device.Press("l", "UI.Menus.Setup.Menu");
                device.Press("l", "UI.Menus.MainMenu");
            }
        }

        [Fact]
        public void SettingsTakeEffectAndAreKeptOverARestart()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenSetup(device);
                device.Choose("Keypad Sounds");
                // Choosing a value goes back to the setup list, so the next Choose finds the next
                // entry there.
                device.Choose("Quiet");
                device.Choose("Notification Sounds");
                device.Choose("Disabled");
                device.Choose("Backlight Intensity");
                device.Choose("Medium");
                // Up and Down preview a level; Left puts the kept one back.
                device.Choose("Backlight Intensity");
                // Down from Medium previews High at once, before anything is kept.
                device.Press("d");
                Assert.Equal(Core.Hardware.Backlight.IntensityLevel.High, device.Get<Core.Hardware.Backlight.IntensityLevel>(() => Core.Hardware.Backlight.Intensity));
                // Left leaves without keeping, so the backlight is Medium again; Quiet shows as
                // the keypad volume Low.
                device.Press("l", "UI.Menus.Setup.Menu");
                Assert.Equal(Core.Hardware.KeyPad.SoundVolume.Low, device.Get<Core.Hardware.KeyPad.SoundVolume>(() => Core.Environment.KeyPad.SoundVolumeLevel));
                Assert.False(device.Get<bool>(() => Core.Hardware.Device.NotificationSoundsEnabled));
                Assert.Equal(Core.Hardware.Backlight.IntensityLevel.Medium, device.Get<Core.Hardware.Backlight.IntensityLevel>(() => Core.Hardware.Backlight.Intensity));
                // After Restart the firmware runs in a new application domain, so these values
                // come back from what was saved, not from statics left in memory.
                device.Restart();
                Assert.Equal(Core.Hardware.KeyPad.SoundVolume.Low, device.Get<Core.Hardware.KeyPad.SoundVolume>(() => Core.Environment.KeyPad.SoundVolumeLevel));
                Assert.False(device.Get<bool>(() => Core.Hardware.Device.NotificationSoundsEnabled));
                Assert.Equal(Core.Hardware.Backlight.IntensityLevel.Medium, device.Get<Core.Hardware.Backlight.IntensityLevel>(() => Core.Hardware.Backlight.Intensity));
            }
        }

        [Fact]
        public void ALanguageSwitchChangesTheMenusAndIsKept()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenSetup(device);
                device.Choose("Language");
                // Choosing the language returns to the setup list, and the main menu's entries are
                // then in Portuguese.
                device.Choose("Português");
                Assert.Equal("UI.Menus.Setup.Menu", device.Menu);
                device.Press("l", "UI.Menus.MainMenu");
                Assert.Contains("Instrumento de configuração", device.Get<string[]>(() => Harness.MenuItems()));
                Assert.Equal(Core.Text.Phrases.Language.PORTUGUESE, device.Get<Core.Text.Phrases.Language>(() => Core.Utils.OldSettings.Language));
                device.Restart();
                // After Restart the phrase set in use is the Portuguese class, picked from the
                // saved language.
                Assert.Equal("Core.Text.Portuguese", device.Get<string>(() => Core.Text.Phrases.Common.GetType().FullName));
                device.Press("r", "UI.Menus.MainMenu");
                Assert.Contains("Instrumento de configuração", device.Get<string[]>(() => Harness.MenuItems()));
            }
        }

        [Fact]
        public void AnInvalidDateShowsTheErrorAndLeftEditsAgain()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                OpenSetup(device);
                device.Choose("Date and time");
                Assert.Equal("UI.Menus.Setup.SetDate", device.Menu);
                // The month's first digit goes from 0 or 1 down to 8 or 9.
                device.Press("dd");
                // Twelve Rights walk past the last field to accept the date; with a month of 80 or
                // more the screen stays and shows its error.
                device.Press("rrrrrrrrrrrr");
                // Harness.Field reads ErrorShown and CursorX as static fields of the firmware's
                // SetDate class by reflection.
                Assert.True(device.Get<bool>(() => Harness.Field("UI.Menus.Setup.SetDate", "ErrorShown")));
                Assert.Equal("UI.Menus.Setup.SetDate", device.Menu);
                // Left clears the error and leaves the cursor at position 11, ready for editing
                // again.
                device.Press("l");
                Assert.False(device.Get<bool>(() => Harness.Field("UI.Menus.Setup.SetDate", "ErrorShown")));
                Assert.Equal(11, device.Get<int>(() => Harness.Field("UI.Menus.Setup.SetDate", "CursorX")));
            }
        }
    }
}
