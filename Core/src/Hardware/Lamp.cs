/*
 * Drives the lamp output pin and records when it was switched on, so that periodic calls to
 * LampSafetyCheck can turn it off after LampTimeout seconds.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware {
    public static class Lamp {
        public static long LampTimeout = 30;

        private static OutputPort IOPort = null; 

        public static long LampOnTime = 0;
        public static bool IsOn = false;

        public static void LampSafetyCheck() {
            if (IsOn && LampOnTime != 0) {
                // Elapsed time is counted in whole seconds by integer division, so with the
                // default 30 the lamp goes off once 31 full seconds have passed.
                if ((DateTime.Now.Ticks - LampOnTime) / TimeSpan.TicksPerSecond > LampTimeout)
                {
                    Off();
                }
            }
        }

        private static void Init()
        {
            if (IOPort == null) IOPort = new OutputPort(MCU.Pins.LAMP_STATE, false);
        }
        
        public static void On()
        {
            Init();
            IsOn = true;
            IOPort.Write(true);
            LampOnTime = DateTime.Now.Ticks;
        }

        public static void Off()
        {
            Init();
            IsOn = false;
            IOPort.Write(false);
        }

    }
}
