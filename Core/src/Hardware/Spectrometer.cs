/*
 * Reads one spectrum over the shared Environment.SPI bus. On first use, Read picks the
 * spectrometer type from a stored setting. It then reconfigures SPI through Init, sends a
 * parameter block and decodes the 1024-byte reply into 256 floats in LastSpectra, with the raw
 * reply kept in LastSpectraBytes.
 */
using System;
using Microsoft.SPOT;
using System.Threading;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware {
    public static class Spectrometer {
        private static SPI.Configuration spiConfig = null;

        public enum SpectrometerType : byte {
            Unknown = 0xFF,
            MMS1 = 0,
            HamamatsuV1 = 1,
            HamamatsuV2 = 2
        };

        private static AnalogOutput DACOffset = null;

        public static OutputPort ChipSelectPin = null;
        public static SpectrometerType Type = SpectrometerType.Unknown;
        public static byte[] LastSpectraBytes = new byte[1024];
        public static float[] LastSpectra = new float[256];

        public static byte[] requestParms = new byte[1024];
        public static bool ReadADCOnly = false;

        public static void SetDAC(float aValue) {
            if (DACOffset == null) {
                DACOffset = new AnalogOutput(Cpu.AnalogOutputChannel.ANALOG_OUTPUT_0);
                Thread.Sleep(100);
            }
            DACOffset.Scale = 1;
            DACOffset.Write(aValue);
        }

        public static void Init(int aIntegrationTime) {
            // An existing SPI object is reused with the new configuration rather than recreated.
            if (Environment.BoardVersion == 1 && ChipSelectPin != null) ChipSelectPin.Dispose();
            spiConfig = new SPI.Configuration(Cpu.Pin.GPIO_NONE, false, 0, 0, true, true, 999999, SPI.SPI_module.SPI1, MCU.Pins.SPECTROMETER_BUSY, true, int.MinValue, aIntegrationTime);
            if (Environment.SPI == null) {
                Environment.SPI = new SPI(spiConfig);
            } else {
                Environment.SPI.Config = spiConfig;
            }
        }

        public static void Read(float aIntegrationTime, int ScansToAverage) {
            if (Type == SpectrometerType.Unknown) {
                // Type is fixed once per run: a C0 setting at or below 275 selects HamamatsuV2,
                // and anything else, including the default 300, selects MMS1.
                if (Core.Utils.Settings.Read("Device.Spectrometer.C0", 300F, -9999, 9999) <= 275) {
                    Type = SpectrometerType.HamamatsuV2;
                } else {
                    Type = SpectrometerType.MMS1;
                }
            }
            // Multiplied by 1000 and truncated to int, so 0.25 becomes 250.
            Init((int)(aIntegrationTime * 1000));
            // Bytes 0–1 hold the scan count in reverse of BitUtils.GetBytes order, and the ushort
            // cast keeps only its low 16 bits. Bytes 5–8 and 9–12 carry 2000 or 0 for HamamatsuV2
            // and ReadADCOnly, reversed the same way. Bytes 2–4 keep earlier contents.
            byte[] bytes = Core.Utils.BitUtils.GetBytes((ushort)ScansToAverage);
            requestParms[0] = bytes[1];
            requestParms[1] = bytes[0];
            bytes = Core.Utils.BitUtils.GetBytes((Type == SpectrometerType.HamamatsuV2) ? 2000 : 0);
            requestParms[5] = bytes[3];
            requestParms[6] = bytes[2];
            requestParms[7] = bytes[1];
            requestParms[8] = bytes[0];
            bytes = Core.Utils.BitUtils.GetBytes(ReadADCOnly ? 2000 : 0);
            requestParms[9] = bytes[3];
            requestParms[10] = bytes[2];
            requestParms[11] = bytes[1];
            requestParms[12] = bytes[0];
            Environment.SPI.WriteRead(requestParms, LastSpectraBytes);
            int index = 0;
            for (int i = 0; i < 256; i++) {
                try {
                    // Each sample is four bytes with the lowest first, so 0x10, 0x27, 0, 0 decodes
                    // to 10000.
                    float data = (float)(uint)(LastSpectraBytes[index] + (LastSpectraBytes[1 + index] << 8) + (LastSpectraBytes[2 + index] << 16) + (LastSpectraBytes[3 + index] << 24));
                    LastSpectra[i] = data;
                } catch {}
                index += 4;
            }
        }
    }
}
