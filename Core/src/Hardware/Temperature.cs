/*
 * Reads a temperature from analog channel 2 by averaging raw samples, converting them to degrees
 * and optionally scaling the result by a calibration factor. `SafetyCheck` uses a corrected
 * reading to shut down the lamp, shutter and device above 60 degrees.
 */
using System;
using System.Threading;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Utils;
using GHI.OSHW.Hardware;

namespace Core.Hardware
{
    public static class Temperature
    {
        /// <summary>
        /// A multiplicative correction applied by `Read` when correction is requested;
        /// `TempSensor0Correction` reads and writes this same field.
        /// </summary>
        public static float CalibrationCoefficient = 1;

        /// <summary>
        /// Correction of sensor 0, the board sensor; 0 means not calibrated.
        /// </summary>
        public static float TempSensor0Correction
        {
            get { return CalibrationCoefficient; }
            set { CalibrationCoefficient = value; }
        }

        public static float TempSensor1Correction = 1;

        /// <summary>
        /// Both sensors are read on the one channel; they differ only in their correction.
        /// </summary>
        public static double GetCalculatedTemperature(int aSensor, int aScansToAvg, bool aUseCorrection)
        {
            // The reading is taken uncorrected, then scaled by the chosen sensor's factor; any
            // sensor number other than 0 uses the sensor 1 factor.
            double temperature = Read(aScansToAvg, false);
            if (aUseCorrection)
                temperature *= aSensor == 0 ? TempSensor0Correction : TempSensor1Correction;
            return temperature;
        }

        static AnalogInput TempVoltage = null;

        private static double getVoltageRaw(float aScansToAvg)
        {
            double tmp = 0;
            if(TempVoltage == null)
            {
                // The analog input is created on first use and then kept for all later reads.
                TempVoltage = new AnalogInput(Cpu.AnalogChannel.ANALOG_2);
            }
            for(int i = 0; i < aScansToAvg; i++)
            {
                tmp += TempVoltage.ReadRaw();
            }
            // The result is the mean of the raw samples; with zero scans this is 0/0, which gives
            // NaN.
            tmp /= aScansToAvg;
            return tmp;
        }

        public static bool SafetyCheck()
        {
            // The check runs only when settings loaded without error, and the method returns true
            // in every case.
            if (OldSettings.ErrorLoadingSettings == false)
            {
                double temp = Temperature.Read(10, true);
                // A 10-sample corrected reading above 60 turns off the lamp, closes the shutter,
                // signals the over-heat error, waits 5 seconds and then calls emergency shutdown.
                if (temp > 60)
                {
                    Lamp.Off();
                    Shutter.Close();
                    Beeper.ErrorCode(Beeper.ERROR_OVER_HEAT, true);
                    Thread.Sleep(5000);
                    SDCard.EmergencyShutdown(true);
                }
            }
            return true;
        }

        

        public static float Read()
        {
            // A single-sample reading with correction applied, narrowed to float.
            return (float)Read(1, true);
        }

        
        public static double Read(float aScansToAvg, bool aUseCorrection)            
        {
            double myReturn = 0;
            try
            {
                double raw = getVoltageRaw(aScansToAvg);
                // The raw value is scaled against 4095 full scale. Resistance follows from a
                // divider with 30100 ohms: R = 30100 × (Vref/V − 1). For example, a raw value near
                // 2047.5 gives V = Vref/2 and R = 30100.
                double temp = Device.ReferenceVoltage * (raw / 4095.0);
                double resistance = Device.ReferenceVoltage / ((temp) / 30100.0) - 30100.0;

                double local_temperature = 0;
                // These boards use a linear fit instead; for example, raw 1000 gives 1000 × 0.06 −
                // 23 = 37.
                if ((Environment.IsF750 && Environment.BoardVersion == 11) || Environment.BoardVersion == 10)
                    local_temperature = (raw * 0.06) - 23;
                else
                {
                    // mock up a Steinhart and Hart equation to get temp
                    // only goot for 0 - -50C DO NOT USE ABOVE 0C
                    local_temperature = 1.0 / (0.000724876496463293 + (0.000138078261920793 * Math.Log(resistance)) + 5.7397245107784e-07 * Math.Log(resistance * resistance) + 3.87459888318553e-05 * Math.Log(resistance * resistance * resistance)) - 273.15;
                }

                if (aUseCorrection == true)
                {
                    myReturn = local_temperature * CalibrationCoefficient;
                }
                else
                {
                    myReturn = local_temperature;
                }
            }
            catch
            {
                // Any exception during reading or conversion yields 0 rather than propagating.
                myReturn = 0;
            }
            return myReturn;
        }
    }
}
