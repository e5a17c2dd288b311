/*
 * Sets the backlight through three output pins in a stepped pattern. High drives all three low,
 * each lower level drives one more pin high, and Off drives all three high. On and Off each create
 * the ports on first use.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
	public static class Backlight
	{
		public enum IntensityLevel
		{
			High = 3,
			Medium = 2,
			Low = 1,
			Off = 0,
		}

		private static OutputPort IOPort1;
		private static OutputPort IOPort2;
		private static OutputPort IOPort3;

		/// <summary>
		/// Left unassigned, this holds 0, which is Off, so On() by itself keeps the light dark
		/// until a level is stored here.
		/// </summary>
		public static IntensityLevel Intensity;

		public static void On()
		{
			On(Intensity);
		}

		public static void On(IntensityLevel aIntensity)
		{
			if (IOPort1 == null)
			{
				IOPort1 = new OutputPort(MCU.Pins.BACKLIGHT_1, false);
				IOPort2 = new OutputPort(MCU.Pins.BACKLIGHT_2, false);
				IOPort3 = new OutputPort(MCU.Pins.BACKLIGHT_3, false);
			}


			if (aIntensity == IntensityLevel.High)
			{
				IOPort1.Write(false);
				IOPort2.Write(false);
				IOPort3.Write(false);
				return;
			}
			else if (aIntensity == IntensityLevel.Medium)
			{
				IOPort1.Write(true);
				IOPort2.Write(false);
				IOPort3.Write(false);
				return;
			}
			else if (aIntensity == IntensityLevel.Low)
			{
				IOPort1.Write(true);
				IOPort2.Write(true);
				IOPort3.Write(false);
				return;
			}
			else if (aIntensity == IntensityLevel.Off)
			{
				IOPort1.Write(true);
				IOPort2.Write(true);
				IOPort3.Write(true);
			}
		}

		/// <summary>
		/// Writes the Off pattern without touching Intensity, so a later On() brings back the
		/// stored level.
		/// </summary>
		public static void Off()
		{
			if (IOPort1 == null)
			{
				IOPort1 = new OutputPort(MCU.Pins.BACKLIGHT_1, false);
				IOPort2 = new OutputPort(MCU.Pins.BACKLIGHT_2, false);
				IOPort3 = new OutputPort(MCU.Pins.BACKLIGHT_3, false);
			}

			IOPort1.Write(true);
			IOPort2.Write(true);
			IOPort3.Write(true);
		}
	}
}
