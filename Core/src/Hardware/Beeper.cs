/*
 * Drives the beeper through one output pin and plays numbered codes as that many beeps: the short
 * codes give quick 10 ms chirps, and the byte error codes give long or fast pulses. Every method
 * that touches the pin creates the port on first use, so no set-up call is needed.
 */
using System.Threading;

namespace Core.Hardware
{
	public static class Beeper
	{
		/// <summary>
		/// Stays null until On, On(int) or Off first runs; each of them creates the port starting
		/// low.
		/// </summary>
		private static Microsoft.SPOT.Hardware.OutputPort IOPort = null;

		//All Sound codes are defined here...


		public static int EXECUTING_SCRIPT = 3;
		public static int SOUND_SAVING = 6;
		public static int FACTORY_MODE_UNLOCKED = 7;

		/// <summary>
		/// Each error code is the number of beeps ErrorCode plays, so a value of 0 plays nothing.
		/// </summary>
		public static byte ERROR_INIT_SRAM = 30;
		//##Case: 30

		public static byte ERROR_BOOTLOADER_ASSISTMODE = 02;
		// Case:2

		public static byte ERROR_BATTERY_LOW = 03;
		//##Case: 3

		public static byte ERROR_SETTINGS_CORRUPT = 05;
		//##Case: 5

		public static byte ERROR_LANGUAGES_MISSING = 40;
		//##Case: 40

		public static byte ERROR_MODEL_MISSING = 06;
		//##Case: 6

		public static byte ERROR_SPECTROMETER_EOS_ERROR = 18;
		//##Case: 18

		public static byte ERROR_SPECTROMETER_BUSY_PIN_ERROR = 17;
		//##Case: 17

		public static byte ERROR_LAMP_ERROR = 08;
		//##Case: 8


		public static byte ERROR_SHUTTER_ERROR = 09;
		//##Case: 9

		public static byte ERROR_KEYSTUCK_ERROR = 10;
		//##Case: 10

		public static byte ERROR_GRAPHICS_ERROR_1003 = 13;
		//##Case: 13

		public static byte ERROR_SDCARD_ERROR = 15;
		//##Case: 15

		public static byte ERROR_UNHANDLED_ERROR = 16;
		//##Case: 16

		public static byte ERROR_UNKNOWN_BOARD_LAYOUT = 20;
		//##Case: 20

		public static byte ERROR_LOADING_MEASUREMENT = 04;
		//##Case: 4

		public static byte ERROR_OVER_HEAT = 35;

		public static byte ERROR_GPS = 07;
		//##Case: 7

		public static byte ERROR_FATAL_ERROR = 11;
		//##Case: 11

		public static byte ERROR_WIFI = 40;
		//##Case: 40










		//Main Beeper Functions
		public static void On()
		{
			if (IOPort == null)
			{
				IOPort = new Microsoft.SPOT.Hardware.OutputPort(MCU.Pins.BEEPER_STATE, false);
			}
			IOPort.Write(true);
		}

		/// <summary>
		/// Blocks for about 20 ms per beep; for example, 3 gives three 10 ms beeps with 10 ms gaps,
		/// about 60 ms in total.
		/// </summary>
		public static void SoundCode(int aSoundCode)
		{
			for (int i = 0; i < aSoundCode; i++)
			{
				Beeper.On(10);
				Thread.Sleep(10);
			}
		}

		public static void ErrorCode(byte aErrorCode)
		{
			Beeper.ErrorCode(aErrorCode, false);
		}

		/// <summary>
		/// Each beep is a tone plus a gap: 500 + 150 ms normally, or 100 + 10 ms when fast. For
		/// example, code 5 takes 5 × 650 = 3250 ms slow or 550 ms fast. The watchdog is reset after
		/// every beep so that long codes do not trip it.
		/// </summary>
		public static void ErrorCode(byte aErrorCode, bool aFast)
		{
			short sound_duration = 500;
			byte sound_duration_break = 150;

			if (aFast)
			{
				//Faster sound code...
				sound_duration = 100;
				sound_duration_break = 10;
			}

			byte i = 0;
			while (i < aErrorCode)
			{
				i++;
				On(sound_duration);
				System.Threading.Thread.Sleep(sound_duration_break); //break is always here

				Watchdog.Reset();
			}
		}

		/// <summary>
		/// Blocks the caller for the whole tone and always leaves the pin low afterwards.
		/// </summary>
		public static void On(int aMilliseconds)
		{
			if (IOPort == null)
			{
				IOPort = new Microsoft.SPOT.Hardware.OutputPort(MCU.Pins.BEEPER_STATE, false);
			}
			IOPort.Write(true);
			Thread.Sleep(aMilliseconds);
			IOPort.Write(false);

		}

		public static void Off()
		{
			if (IOPort == null)
			{
				IOPort = new Microsoft.SPOT.Hardware.OutputPort(MCU.Pins.BEEPER_STATE, false);
			}
			IOPort.Write(false);
		}
	}
}
