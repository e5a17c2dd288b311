/*
 * Drives the power-state output pin: On creates the port lazily (initially low) and writes high,
 * Off writes low.
 */
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
	public static class PowerSwitch
    {
		static OutputPort IOPort;

		public static void On()
		{
 			if (IOPort == null)
				IOPort = new OutputPort(MCU.Pins.POWER_STATE, false);

			IOPort.Write(true);
        }

		public static void Off()
		{
			IOPort.Write(false);
        }
    }
}
