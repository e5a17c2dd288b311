/*
 * Estimates battery charge as a percentage from the averaged battery voltage, corrected for the
 * divider. Update reads the analog input ten times and scales the mean by VoltageDiv. When
 * TemperatureSensorEnabled is set, it looks the voltage up in a temperature-dependent table
 * through getBatteryLevel; otherwise it maps it linearly between Empty and Full. The result goes
 * into the shared Capacity field, which keeps its previous value if a reading throws, and is
 * returned clamped to 0 to 99.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware {
    public static class Battery {
        /// <summary>
        /// The Scale assigned in Update before each read decides the units of this input's
        /// readings.
        /// </summary>
        static AnalogInput BatteryVoltage = new AnalogInput(Cpu.AnalogChannel.ANALOG_1, 3.3, 0, 12);

        /// <summary>
        /// Last computed charge percentage; it starts at 0 and is returned again when a reading
        /// fails.
        /// </summary>
        public static double Capacity = 0;

        public static bool TemperatureSensorEnabled = false;
        /// <summary>
        /// Multiplier applied to the averaged pin voltage; Full and Empty are compared against the
        /// result and are used only by the linear estimate.
        /// </summary>
        public static float VoltageDiv = 3.05f;
        public static float Full = 8.2f;
        public static float Empty = 6.4f;

        
        /// <summary>
        /// Index i of P, Q and R defines the threshold P[i]·T² + Q[i]·T + R[i] at temperature T.
        /// The thresholds are scanned from index 0, and the first one at or below the measured
        /// voltage gives level 100 − i, since each table has 101 entries. If none matches, the
        /// level stays 0.
        /// </summary>
        private static int getBatteryLevel(double aTemperature, double aBatteryVoltage) {
            float[] P = new float[]{-0.0002310926f, -0.0001050419f, -8.403361e-05f, -8.40342e-05f, -0.0001050419f, -0.0001050419f, -0.000115546f, -0.0001365542f, -0.000147059f, -0.0001575637f, -0.0001785713f, -0.0001890755f, -0.0001995796f, -0.0001785713f, -0.0001995796f, -0.0001995796f, -0.0002205885f, -0.0002310932f, -0.000231092f, -0.000231092f, -0.0002100837f, -0.0002310932f, -0.000231092f, -0.0002205879f, -0.0002205879f, -0.0002310926f, -0.0002100849f, -0.000231092f, -0.0002205879f, -0.0001995796f, -0.0002100843f, -0.0001995802f, -0.000199579f, -0.0002100837f, -0.0001890755f, -0.0001890761f, -0.0001890761f, -0.0001785719f, -0.0001785707f, -0.0001890749f, -0.0001575631f, -0.0001680672f, -0.0001680672f, -0.0001365548f, -0.0001470584f, -0.0001470584f, -0.0001365548f, -0.0001365548f, -0.0001155466f, -0.0001155466f, -0.0001050425f, -0.0001260507f, -0.0001260495f, -0.0001260501f, -0.0001260507f, -0.0001365548f, -0.0001365548f, -0.0001365548f, -0.0001260507f, -0.0001260507f, -0.000147059f, -0.0001365548f, -0.0001365542f, -0.0001365542f, -0.0001365548f, -0.000147059f, -0.000147059f, -0.0001575631f, -0.0001575631f, -0.0001680678f, -0.0001680678f, -0.0001680666f, -0.0001680666f, -0.0001785707f, -0.0001890761f, -0.0001890761f, -0.0001995802f, -0.0002100843f, -0.000231092f, -0.0002415961f, -0.0002415967f, -0.0002626049f, -0.0002836132f, -0.0002941179f, -0.0003361338f, -0.0003466386f, -0.0003781515f, -0.0004096639f, -0.000462184f, -0.0004936969f, -0.0005357146f, -0.0005987394f, -0.0006722689f, -0.000766806f, -0.0008718485f, -0.001018907f, -0.001228992f, -0.0009558827f, -0.0003571421f, 0.0005882359f, 0.001407563f};
            float[] Q = new float[]{0.01932772f, 0.01344539f, 0.01218487f, 0.01218491f, 0.0130252f, 0.0130252f, 0.01365545f, 0.01449578f, 0.01512606f, 0.01575632f, 0.01659664f, 0.01722689f, 0.01785713f, 0.0170168f, 0.01785713f, 0.01785713f, 0.01869748f, 0.01932776f, 0.01932771f, 0.01932771f, 0.01848738f, 0.01932776f, 0.01932771f, 0.01869746f, 0.01869746f, 0.01890756f, 0.01806726f, 0.01890755f, 0.0182773f, 0.01743697f, 0.01764706f, 0.01701682f, 0.01701677f, 0.01722689f, 0.01638656f, 0.0159664f, 0.0159664f, 0.01533616f, 0.01533611f, 0.01554619f, 0.01407562f, 0.01428571f, 0.01428571f, 0.01281513f, 0.0130252f, 0.0130252f, 0.01239496f, 0.01239496f, 0.01155463f, 0.01155463f, 0.01092439f, 0.01176472f, 0.01176467f, 0.01176471f, 0.01176472f, 0.0119748f, 0.0119748f, 0.0119748f, 0.01176472f, 0.01176472f, 0.01260505f, 0.01239496f, 0.01239495f, 0.01239495f, 0.01239496f, 0.01302521f, 0.01302521f, 0.01365546f, 0.01365546f, 0.01428574f, 0.01428574f, 0.01470586f, 0.01470586f, 0.01533611f, 0.0159664f, 0.01638657f, 0.01701682f, 0.01764706f, 0.01890755f, 0.01995796f, 0.02037816f, 0.02163866f, 0.02289915f, 0.0239496f, 0.02647055f, 0.027521f, 0.02983195f, 0.03214286f, 0.03529408f, 0.03802519f, 0.04096639f, 0.04558823f, 0.05084033f, 0.05735291f, 0.06533612f, 0.07626051f, 0.09180675f, 0.0817227f, 0.05546216f, 0.01386552f, -0.02647057f};
            float[] R = new float[]{7.722689f, 7.697479f, 7.663866f, 7.630252f, 7.596639f, 7.571429f, 7.537815f, 7.512605f, 7.478992f, 7.453782f, 7.428571f, 7.403361f, 7.378151f, 7.361344f, 7.336134f, 7.319328f, 7.302521f, 7.277311f, 7.260504f, 7.243698f, 7.235294f, 7.218487f, 7.201681f, 7.193277f, 7.176471f, 7.168067f, 7.159664f, 7.142857f, 7.134454f, 7.12605f, 7.117647f, 7.109244f, 7.100841f, 7.092437f, 7.084033f, 7.084033f, 7.07563f, 7.067227f, 7.058824f, 7.05042f, 7.05042f, 7.042017f, 7.033614f, 7.033614f, 7.02521f, 7.016807f, 7.016807f, 7.008403f, 7f, 6.991597f, 6.991597f, 6.983193f, 6.97479f, 6.966386f, 6.957983f, 6.957983f, 6.94958f, 6.941176f, 6.932773f, 6.92437f, 6.915967f, 6.907563f, 6.899159f, 6.890756f, 6.882353f, 6.87395f, 6.865546f, 6.84874f, 6.840336f, 6.823529f, 6.815126f, 6.798319f, 6.789916f, 6.773109f, 6.756302f, 6.739496f, 6.722689f, 6.705883f, 6.680672f, 6.655462f, 6.630252f, 6.605042f, 6.579832f, 6.546218f, 6.504202f, 6.470588f, 6.420168f, 6.369748f, 6.310925f, 6.243698f, 6.176471f, 6.084033f, 5.97479f, 5.840336f, 5.663866f, 5.428571f, 5.092437f, 5f, 4.991597f, 4.983193f, 4.966386f};

            float V2;
            int level = 0;
            
            // Temperature is clamped to 0–40 first. Example: at 0 degrees each threshold is just
            // R[i], and for 7.0 V the first R at or below it is R[48] = 7, so the level is 101 −
            // 48 − 1 = 52.
            aTemperature = Math.Max(Math.Min(aTemperature, 40), 0);
            for (int i = 0; i < P.Length; i++)
            {
                V2 = (float)(P[i] * Math.Pow(aTemperature, 2) + Q[i] * aTemperature + R[i]);
                if (V2 <= aBatteryVoltage)
                {
                    level = P.Length - i - 1;
                    break;
                }
            }
            level = Math.Max(Math.Min(level, 100), 0);
            return level;
        }

        public static double Update() {
            try {
                try {
                    double voltage = 0;

                    // Set before every reading so the average follows the current
                    // Device.ReferenceVoltage.
                    BatteryVoltage.Scale = Device.ReferenceVoltage;
                    for (int i = 0; i < 10; i++) voltage = voltage + BatteryVoltage.Read();
                    voltage = voltage / 10;

                    voltage = voltage * VoltageDiv; // Compensate for voltage divider

                    if (TemperatureSensorEnabled) {
                        Capacity = getBatteryLevel(Temperature.Read(1, true), voltage);
                    } else {
                        // With the default limits, 7.3 V gives (7.3 − 6.4) / (8.2 − 6.4) × 100 =
                        // 50. Voltages outside 6.4–8.2 give values below 0 or above 100 until the
                        // finally block clamps them.
                        Capacity = (voltage - Empty) / (Full - Empty) * 100;
                    }
                } catch { 
                    // A failed read or lookup leaves Capacity at its previous value, and the
                    // exception is swallowed after a forced garbage collection.
                    Debug.GC(true);
                }
            } finally {
                // Runs whether or not reading failed; together the two clamps keep Capacity within
                // 0 to 99, so a full battery reports 99.
                Capacity = Math.Max(Math.Min(Capacity, 100), 0);

                Capacity = Math.Min(Math.Max(Capacity, 0), 99);
            }

            return Capacity;
        }
    }
}
