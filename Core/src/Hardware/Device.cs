/*
 * Drives the power-hold pin and plays optional notification beeps.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
	public class Device
	{
		private static OutputPort powerSwitch = null;
		public static string SerialNumber = "";
		public static float ReferenceVoltage = 3.3f;
		public static bool NotificationSoundsEnabled = false;
		public static bool LogEnabled = false;
		public static bool PowerSavingsEnabled = false;

		public static void PowerOn()
		{
			if (powerSwitch == null)
				powerSwitch = new OutputPort(MCU.Pins.POWER_STATE, true);

			powerSwitch.Write(true);
		}

		/// <summary>
		/// PowerOn must run first, because only PowerOn creates the port.
		/// </summary>
		public static void PowerOff()
		{
			powerSwitch.Write(false);
		}

		public static void PlayNotificationSound(short aMilliseconds)
		{
			if (NotificationSoundsEnabled)
			{
				// -1 calls Beeper.On with no duration, 0 calls Beeper.Off, and any other value is
				// passed as the duration. Nothing happens while sounds are disabled.
				if (aMilliseconds == -1)
					Beeper.On();
				else if (aMilliseconds == 0)
					Beeper.Off();
				else
					Beeper.On(aMilliseconds);
			}
		}
	}
}
