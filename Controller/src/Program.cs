/*
 * Boots the controller and runs its main loop. Main powers up the hardware and checks SRAM for a
 * production-test bypass marker, then calls Init. Init runs the self tests, loads settings,
 * languages and the current app, and draws a progress bar. It then loops every 20 ms to serve menu
 * requests, run safety checks and reset the watchdog until the shutdown event is set. When Init
 * returns, Main runs the shutdown sequence and cuts power. Key presses arrive through
 * keyPad_OnKeyDown, which uses shared Environment flags to reject re-entry and passes work to the
 * current menu or the measurement routine.
 */
using System;
using Common;
using Core.Hardware;
using Core.Screens;
using Core.UI;
using Core.Utils;
using F75XDeviceApp.Common;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using System.Reflection;
using System.Threading;

using Controller.POST;
using Environment = Core.Environment;

namespace Controller
{
  
    public class Program
    {
        /// <summary>
        /// Tick count that keyPad_OnKeyUp subtracts from the current time to judge how long the
        /// power key was held; it starts at -1.
        /// </summary>
        static long powerButtonDownTime = -1;

        public static void Main()
        {
			if (Core.Utils.Debug.Enabled)
			{
				Microsoft.SPOT.Debug.EnableGCMessages(true);
			}
			else
			{
				Microsoft.SPOT.Debug.EnableGCMessages(false);
			}

            // The power switch is latched on before anything else; the failure paths below end by
            // switching it off again.
            PowerSwitch.On();
            AnalogVoltage.Enable();
			Runtime.IsNETMF = true;
			Speaker.Init();

			Environment.BootTime = DateTime.Now.Ticks;
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
            Environment.Version = "v" + version.Major + "." + version.Minor + "." + version.Build + " build " + version.Revision;

            new MCU.Pins().SetLayout();

            // The pin layout must be set before PCBVersion is read; a value of -1 beeps the
            // unknown-layout error code and switches power off.
            if ((int)PCB.PCBVersion == -1)
            {
                Beeper.ErrorCode(Beeper.ERROR_UNKNOWN_BOARD_LAYOUT);
                PowerSwitch.Off();
            }

			Display.On();
			// Only BK_11 boards switch the backlight on at this point.
			if (PCB.PCBVersion == PCB.Version.BK_11)
			{
				Backlight.On(Backlight.IntensityLevel.High);
			}

			byte[] productionTestResults = new byte[6];

			// Reads six bytes from the start of SRAM temp space, where a production test can leave
			// a marker pattern.
			GHI.OSHW.Hardware.LowLevel.AddressSpace.Read(
				(uint)Core.Hardware.SRAM.MemoryMap.BeginningOfTempSpace,
				productionTestResults,
				0,
				productionTestResults.Length);

			// Check for production test bypass
			if (productionTestResults[0] == 0x0F && productionTestResults[1] == 0xF0 &&
				productionTestResults[2] == 0x0F && productionTestResults[3] == 0xF0 &&
				productionTestResults[4] == 0x0F && productionTestResults[5] == 0xF0)
			{
				// Clear vars
				productionTestResults = new byte[6];
				// The marker is zeroed so the next boot runs the full self tests again.
				GHI.OSHW.Hardware.LowLevel.AddressSpace.Write(
				(uint)Core.Hardware.SRAM.MemoryMap.BeginningOfTempSpace,
				productionTestResults,
				0,
				productionTestResults.Length);

				// Set skip debug flag
				Environment.SkipPost = true;
				// Skippping
				Beeper.On(10);
				// The bypass path initializes the display's SPI instead of clearing and refreshing
				// the screen.
				Display.InitSPI();
			}
			else
			{
				Display.Clear();
				Display.Update((byte)0);
				// First key identifier for the tester to know when the power has turned on
				Beeper.On(5);
				Thread.Sleep(10);
				Beeper.On(5);
			}

            // Init below runs the flash identification check, so the chip is initialized first.
            Core.Hardware.ExternalFlash.Init();

            // Init returns only when the main loop sees the shutdown event or when the battery
            // check powers off; everything after it is the shutdown sequence.
            Init(1);

			// Shutting down
			Core.Screens.GenericMessage.DrawCentered(Core.Text.Phrases.Common.SHUTTING_DOWN);

			// Exceptions are swallowed so the power-down steps after this block still run.
			try
			{
				if (Environment.KeyPad != null)
				{
					Core.Environment.KeyPad.AllowPowerReset();
				}

				Core.Screens.GenericMessage.DrawCentered(Core.Text.Phrases.Common.SHUTTING_DOWN_GPS);

				GPS.TurnOff();
				// The ESP32 is deinitialized only on board version 5 or later, or on devices that
				// are not F750.
				if (Core.Environment.BoardVersion >= 5 || !Core.Environment.IsF750)
				{
					new Core.Hardware.Esp32().Deinit();
				}

				Core.Screens.GenericMessage.DrawCentered(Core.Text.Phrases.Common.SHUTTING_DOWN);
			}
			catch { }

			Lamp.Off();
			Beeper.Off();
			Shutter.Close();
			Shutter.Close();
            Shutter.Stop();
			AnalogVoltage.Disable();
			Display.Clear();
			Thread.Sleep(10);
			Display.Off();
			PowerSwitch.Off();
        }

		/// <summary>
		/// If the RTC reads the checked year, it is initialized and set to a fixed start date. In
		/// every case the system local time is then set from the RTC, so DateTime.Now follows it.
		/// </summary>
		static void SetupRTC()
		{
			if (GHI.OSHW.Hardware.RTC.GetTime().Year == 1980)
			{
				GHI.OSHW.Hardware.RTC.Initialize();
				DateTime dt = new DateTime(2019, 1, 1);
				GHI.OSHW.Hardware.RTC.SetTime(dt);
			}
			Microsoft.SPOT.Hardware.Utility.SetLocalTime(GHI.OSHW.Hardware.RTC.GetTime());
		}

        /// <summary>
        /// Each self-test and drawing step here is gated by Environment.SkipPost. This method holds
        /// the main loop, so it returns only on shutdown or on a low-battery power-off.
        /// </summary>
        public static void Init(int phase)
        {
			// The SRAM test runs before the blank screen images below are written into SRAM.
			if (!Environment.SkipPost)
			{
				new POST.SRAM();
                Core.Utils.Debug.GC(true);
			}

			SetupRTC();

			if (!Environment.SkipPost)
			{
				// The buffer is filled inverted and stored as the inverted blank screen, then
				// filled normally and stored as the normal one; Display.Buffer is left cleared in
				// the normal state.
				Drawing.ClearScreenBufferSlow(true);
				GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Core.Hardware.SRAM.MemoryMap.Blank_Screen_Inverted, Display.Buffer, 0, Display.Buffer.Length);
				Drawing.ClearScreenBufferSlow(false);
				GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Core.Hardware.SRAM.MemoryMap.Blank_Screen_Normal, Display.Buffer, 0, Display.Buffer.Length);
                Core.Utils.Debug.GC(true);
			}

			// Initialize volatile settings from flash
			InternalFlash.Init();

			// Load old settings
			OldSettings.Load(false);

			// Load language phrases
			Core.Text.Phrases.Set(OldSettings.Language);

			// Inform user that we're initializing
			float bootScale = 0;

			if (!Environment.SkipPost)
			{
				Drawing.ClearScreenBuffer(true);
				// Each progress step draws a bar of step × 48.75 px, truncated: step 1 is 48 px,
				// step 2 is 97 px and step 4 is 195 px. When POST is skipped the value stays 0 but
				// no bar is drawn.
				bootScale = 48.75f;
				Drawing.DrawRectangle(0, 195, 400, 50,true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.INITIALIZING, 5, 205);
				Drawing.DrawRectangle(0, 140, (int)(1 * bootScale), 54, true, Drawing.PixelColor.Black);
				Display.Update(Display.Buffer);
				Core.Utils.Debug.GC(true);
			}

			// Draw initialization message
			if (!Environment.SkipPost)
			{
				LargeFont.DrawString(ref Display.Buffer, Environment.InstrumentTitle, 5, 8);
                TinyFont.DrawString(ref Display.Buffer, "Firmware " + Environment.Version, 10, 72);
				Display.Update(Display.Buffer);
			}

			// Initialize the keypad
			Environment.KeyPad = new KeyPad();
			// The keypad exists from here on, so the shutdown path in Main can call
			// AllowPowerReset on it.
			Environment.KeyPad.AllowPowerReset();

            // Check for SD card
			if (!Environment.SkipPost)
			{
				Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.CHECKING_SD_CARD, 5, 205);
				Drawing.DrawRectangle(0, 140, (int)(2 * bootScale), 54, true, Drawing.PixelColor.Black);
				Display.Update(Display.Buffer);
			}

			SDCard.Init();

			// A languages file on the SD card is loaded into flash whenever it is present. Without
			// that file, flash must already hold the languages, or the device beeps an error and
			// shuts down through the SD card's emergency path.
			if (Core.UI.FontLoader.HasLanguagesFile())
			{
				Core.UI.FontLoader fontLoader = new Core.UI.FontLoader();
				Drawing.DrawRectangle(0, 0, 400, 200, true, Drawing.PixelColor.White);
				Display.Update(Display.Buffer);
				fontLoader.LoadToFlash();
			}
			else if (!Core.UI.FontLoader.HasLanguagesInFlash())
			{
				Beeper.ErrorCode(Beeper.ERROR_LANGUAGES_MISSING);
				SDCard.EmergencyShutdown(false);
			}

			// Check external flash
			if (!Environment.SkipPost)
			{
				Drawing.DrawRectangle(0, 140, (int)(3 * bootScale), 54, true, Drawing.PixelColor.Black);
                // Constructing the POST object runs the flash test, which powers the device off on
                // failure.
                new POST.ExternalFlash();
                Core.Utils.Debug.GC(true);
			}
            else
            {
                // With POST skipped the identification check still runs, but its result is not
                // used.
                Core.Hardware.ExternalFlash.VerifyIdentification();
            }

            // Load settings
			if (!Environment.SkipPost)
			{
				Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.LOADING_SETTINGS, 5, 205);
				Drawing.DrawRectangle(0, 140, (int)(4 * bootScale), 54, true, Drawing.PixelColor.Black);
			}

			Core.Utils.Settings.Load();
			Core.Utils.Settings.Apply();
			Core.Utils.Settings.Save();

			Shutter.Close();

			// Get current app
			Environment.CurrentApp = null;
			try
			{
				Environment.CurrentApp.Init();
			}
			catch (Exception)
			{}
			// Both menu request flags are cleared so the main loop does not open an app menu on
			// its first pass.
			Environment.LoadModelMenu = false;
			Environment.LoadMeasurementMenu = false;

			Shutter.Stop();

			// Inform user that we're initializing
			if (!Environment.SkipPost)
			{
				if (Environment.IsF750)
				{
					LargeFont.DrawString(ref Display.Buffer, Environment.InstrumentTitle, 5, 8);
				}
				else
				{
					// Non-F750 units get this title, with the app's boot text appended when an app
					// is set.
					Environment.InstrumentTitle = "F-751";
					if (Environment.CurrentApp != null)
					{
						LargeFont.DrawString(ref Display.Buffer, Environment.InstrumentTitle + " " + Environment.CurrentApp.BootText, 5, 8);
					}
					else
					{
						LargeFont.DrawString(ref Display.Buffer, Environment.InstrumentTitle, 5, 8);
					}
				}
				TinyFont.DrawString(ref Display.Buffer, "Firmware " + Environment.Version, 10, 72);
			}
			// The splash object is created here so the battery level can be drawn during boot; it
			// is fully drawn near the end of Init.
			Core.Screens.Splash splash = new Core.Screens.Splash();
            if (!Environment.SkipPost)
            {
                splash.UpdateBatteryLevel(true);
            }
            // The watchdog is reset between the long boot steps.
            Core.Hardware.Watchdog.Reset();
            if (!Environment.SkipPost)
            {
				Drawing.DrawRectangle(0, 140, (int)(5 * bootScale), 54, true, Drawing.PixelColor.Black);
			}

			// Initialize the GPS
			if (!Environment.SkipPost)
			{
				Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.INITIALIZING_GPS, 5, 205);
				Display.Update(Display.Buffer);
				// The GPS power-up sequence runs only when GPS.Enabled is set.
				GPS.Init();
				if (Core.Hardware.GPS.Enabled)
				{
					GPS.TurnOnSequence();
				}
			}
			else
			{
				GPS.Init();
				if (Core.Environment.BoardVersion >= 5 || !Core.Environment.IsF750)
				{
					new Core.Hardware.Esp32().Deinit();
				}
			}

			Core.Utils.Debug.GC(true);

			// Attach key press event
            Environment.KeyPad.OnKeyDown += new NativeEventHandler(keyPad_OnKeyDown);

			// Check temperature sensor calibration
			if (Temperature.TempSensor0Correction == 0)
			{
				// Calibration runs when sensor 0 has no correction stored. All keys are enabled
				// while the user enters the temperature and are limited to power again afterwards.
				Environment.KeyPad.OnlyAllowPower = false;
				double seenTemp = Temperature.GetCalculatedTemperature(0, 1, false);
				// The input starts at the current reading and accepts 1 to 65.
				float actualTemp = UI.Utils.DecimalInput("Enter device temperature", (float)seenTemp, 1f, 65f, 1);
				seenTemp = Temperature.GetCalculatedTemperature(0, 1, false);
				// The correction is the entered value divided by a fresh reading taken after
				// input, so an entry of 25 against a reading of 20 gives 1.25.
				float newCorrection = (float)(actualTemp / seenTemp);

				Temperature.TempSensor0Correction = newCorrection;
				seenTemp = Temperature.GetCalculatedTemperature(1, 1, false);
				newCorrection = (float)(actualTemp / seenTemp);
				// Sensor 1 gets its own ratio against the same entered temperature.
				Temperature.TempSensor1Correction = newCorrection;

				// Sensor 0 is enabled and both coefficients are saved before the key limit
				// returns.
				Settings.Write("Device.TemperatureSensor0.Enabled", true);
				Settings.Write("Device.TemperatureSensor0.CalibrationCoefficient", Temperature.TempSensor0Correction);
				Settings.Write("Device.TemperatureSensor1.CalibrationCoefficient", Temperature.TempSensor1Correction);
				Settings.Save();

				Environment.KeyPad.OnlyAllowPower = true;
			}

			// Verify battery voltage
			if (!Environment.SkipPost)
			{
				Drawing.DrawRectangle(0, 140, (int)(6 * bootScale), 54, true, Drawing.PixelColor.Black);
				Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.VERIFYING_BATTERY, 5, 205);
				Display.Update(Display.Buffer);

				float avgBatLevel = 0.0f;

				// The thresholds below use the three-sample average, so one noisy reading does not
				// power the device off.
				for (int i = 0; i < 3; i++)
				{
					avgBatLevel += (float)Core.Hardware.Battery.Update();
					Thread.Sleep(100);
				}

				// For example, readings of 4, 6 and 8 average to 6, which takes the low-battery
				// warning branch below.
				avgBatLevel = avgBatLevel / 3.0f;

				// Below 5 the low-battery screen is shown and the device powers off; Init returns
				// here without reaching the main loop.
				if (avgBatLevel < 5)
				{
					BatteryLow.Draw(false);
					Beeper.ErrorCode(Beeper.ERROR_BATTERY_LOW);
					Display.Off();
					AnalogVoltage.Disable();
					PowerSwitch.Off();
					return;
				}
				else if (avgBatLevel < 10)
				{
					// From 5 up to below 10 the warning is shown and boot continues. The boot
					// screen is saved to SRAM before the warning and copied back after it.
					GHI.OSHW.Hardware.LowLevel.AddressSpace.Write(
						(uint)Core.Hardware.SRAM.MemoryMap.BootupTemporaryScreenBuffer,
						Display.Buffer,
						0,
						Display.Buffer.Length);
					BatteryLow.Draw(false);
					Beeper.ErrorCode(Beeper.ERROR_BATTERY_LOW);
					GHI.OSHW.Hardware.LowLevel.AddressSpace.Read(
						(uint)Core.Hardware.SRAM.MemoryMap.BootupTemporaryScreenBuffer,
						Display.Buffer,
						0,
						Display.Buffer.Length);
				}
			}
			else
			{
				// The bypass path gives a short beep in place of the battery check.
				Beeper.On(5);
			}

			// Prevent initializing keypad keys as pressed
			while (KeyPad.HandlingKeypress)
			{
				Thread.Sleep(10);
			}

			if (!Environment.SkipPost)
			{
				// The last progress step uses 7.5 × 48.75, which truncates to 365 of the 400 px
				// width.
				Drawing.DrawRectangle(0, 140, (int)(7.5f * bootScale), 54, true, Drawing.PixelColor.Black);
				Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, Core.Text.Phrases.Common.LOADING_APP, 5, 205);
				Display.Update(Display.Buffer);
			}
			// Initialize the speaker
			Speaker.Init();

			// Show the splash screen
			splash.Draw(true, true);
			splash = null;

			// Go to splash screen AFTER display update for loop
			MenuController.Setup(new UI.Menus.Splash());
			// From here every key is accepted, not only power.
			Environment.KeyPad.OnlyAllowPower = false;
			Environment.lastKeypress = DateTime.Now.Ticks - 100000000; // -10 seconds
			Environment.AllowSleep = true;

            // WaitOne returns true once Environment.shutDown is set, for example by
            // keyPad_OnKeyUp; otherwise it times out after 20 ms and the loop body runs again.
            while (!Environment.shutDown.WaitOne(20, false))
            {
				// App menus open on this thread. Key input is ignored and the key interrupt
				// disabled first, and the request flag is cleared after the menu call returns.
				if (Environment.LoadModelMenu)
				{
					Environment.CurrentApp.ExitAppMenu = false;
					Environment.KeyPad.IgnoreKeys = true;
					Environment.KeyPad.DisableKeyInterrupt();
					Environment.CurrentApp.ShowAppMenu();
					Environment.LoadModelMenu = false;
				}
				if (Environment.LoadMeasurementMenu)
				{
					Environment.CurrentApp.ExitAppMenu = false;
					Environment.KeyPad.IgnoreKeys = true;
					Environment.KeyPad.DisableKeyInterrupt();
					Environment.CurrentApp.ShowMeasurementMenu();
					Environment.LoadMeasurementMenu = false;
				}

				Lamp.LampSafetyCheck();
				// The temperature safety check is skipped while a key press is being handled.
				if (!Environment.handlingKeyDown)
				{
					Temperature.SafetyCheck();
				}
                // The watchdog is reset on every pass, so nothing in this loop may block for
                // longer than the watchdog period.
                Core.Hardware.Watchdog.Reset();
            }
        }

		/// <summary>
		/// ignoreKeys and handlingKeyDown act as a re-entry guard: a press that arrives while
		/// another is being handled is dropped, and so is a key code of 0. Every branch ends by
		/// clearing both flags and allowing sleep again.
		/// </summary>
		public static void keyPad_OnKeyDown(uint data1, uint data2, DateTime time)
		{
			if (Environment.ignoreKeys)
			{
				return;
			}

			if (data1 == 0 || Environment.handlingKeyDown)
			{
				return;
			}

			Backlight.On();

			Environment.handlingKeyDown = true;
			Environment.AllowSleep = false;

			Environment.lastKeypress = DateTime.Now.Ticks;
			Environment.ignoreKeys = true;

			// A pending refresh request takes the key: the menu is redrawn and the key is not
			// passed on.
			if (Environment.RefreshOnAnyKey)
			{
				Environment.RefreshOnAnyKey = false;
				KeyPad.PlaySound();
				MenuController.Draw();
			}
			else if (data1 == KeyPad.KeyCode.Power)
			{
				Environment.Shutdown();
			}
			else if (data1 == KeyPad.KeyCode.Save && Environment.CurrentApp != null)
			{
				// On the Save key, exit flags are set so open menus close and a running GPS status
				// thread is aborted before measuring.
				UI.Utils.ExitMenu = true;
				Environment.CurrentApp.ExitAppMenu = true;
				Core.UI.GenericMenu.Selection = "<-";
				if (UI.Menus.Setup.GPSReceiver.ViewStatus.Menu.gpsThread != null)
				{
					UI.Menus.Setup.GPSReceiver.ViewStatus.Menu.AbortGPS();
				}

				Microsoft.SPOT.Debug.GC(false);
				Common.Measurement m;

				// Measurements repeat while the app's RepeatMeasurement is true. A failed
				// raw-spectra collection shows an error, returns to the splash menu and leaves the
				// loop without saving.
				do
				{
					m = Environment.CurrentApp.CreateMeasurement();
					Environment.CurrentLot = "\\";
					m.Lot = Environment.CurrentLot;
					m.FirmwareVersion = Environment.Version;
					m.DeviceID = Core.Hardware.Device.SerialNumber;

					if (!Environment.CurrentApp.CollectRawSpectra(m))
					{
						Core.Screens.GenericMessage.DrawCentered("Error collecting measurement.", true);
						MenuController.Render = true;
						MenuController.Setup(new UI.Menus.Splash());
						Core.Screens.Splash splash = new Core.Screens.Splash();
						splash.Draw();
						splash = null;
						break;
					}

					Environment.CurrentApp.SaveMeasurement(m);
					Environment.AddRecentLot(m.Lot);
				}
				while (Environment.CurrentApp.RepeatMeasurement);

				MenuController.Render = true;

				Environment.ignoreKeys = false;
				Environment.handlingKeyDown = false;
				// After the measurement run the key interrupt is re-enabled and the key handler
				// reset.
				Environment.KeyPad.ReEnableKeyInterrupt();
				Environment.ResetKeyHandler();
				Environment.AllowSleep = true;
				Environment.ignoreKeys = false;
				Environment.handlingKeyDown = false;
			}
			else
			{
				KeyPad.PlaySound();
				// Any other key plays the key sound and is passed to the current menu with its
				// code.
				MenuController.CurrentMenu.OnKeyDown((int)data1, time);
			}

			Environment.AllowSleep = true;

			Environment.ignoreKeys = false;
			Environment.handlingKeyDown = false;
		}

		/// <summary>
		/// On power-key release, the held time is the tick difference divided by
		/// TicksPerMillisecond. A hold over 100 ms sets ShuttingDown, ignores further keys, beeps
		/// three times and sets the shutdown event, which ends Init's main loop.
		/// </summary>
		static void keyPad_OnKeyUp(uint data1, uint data2, DateTime time)
		{
			if (data1 == KeyPad.KeyCode.Power)
			{
				if ( ((DateTime.Now.Ticks - powerButtonDownTime) / TimeSpan.TicksPerMillisecond) > 100)
				{
					// Key shutdown
					Environment.ShuttingDown = true;
					Environment.KeyPad.IgnoreKeys = true;
					Beeper.On(100);
					Thread.Sleep(100);
					Beeper.On(100);
					Thread.Sleep(100);
					Beeper.On(100);
					Thread.Sleep(100);
					Environment.shutDown.Set();
				}
			}
		}
    }
}
