/*
 * Switches the analog power output pin on or off, creating the port on first use with its initial
 * state low.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using System.Threading;

namespace Core.Hardware {
    public static class AnalogVoltage {
        static OutputPort IOPort;
        
        private static void Init() {
            if (IOPort == null) IOPort = new OutputPort(MCU.Pins.ANALOG_POWER_STATE, false);
        }
        
        public static void Enable() {
            Init();
            IOPort.Write(true);
            // Enable blocks the calling thread for 5 ms after switching on, while Disable returns
            // at once.
            Thread.Sleep(5);
        }
        
        public static void Disable() {
            Init();
            IOPort.Write(false);
        }
    }
}
