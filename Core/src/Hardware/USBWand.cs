/*
 * Serves a command protocol on the vendor-defined bulk stream of USBCompositeDevice, so SetUp must
 * have created WandStream first. HandleRequests does one read per call and dispatches on the first
 * byte. Some commands reply with bytes on the same stream, while others only drive the lamp,
 * shutter, spectrometer or power. ReadBulk is a separate blocking helper that keeps reading until
 * a caller's buffer is full.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using GHI.OSHW.Hardware;
using Microsoft.SPOT.Hardware.UsbClient;
using Core.Utils;

namespace Core.Hardware
{
    public class USBWand
    {
        private USBCompositeDevice usbCompositeDevice;
        
        public string SerialNumber = "FFFFFFFFFFF";
        /// <summary>
        /// Eight-byte GetVersion reply, refilled on each request: major, minor, revision and build,
        /// two bytes each.
        /// </summary>
        public byte[] versionBytes = new byte[8];
        /// <summary>
        /// Together with integrationTime, holds the values from the last RecordMeasurement; each
        /// such request overwrites both before measuring.
        /// </summary>
        private ushort scansToAverage = 8;
        private ushort integrationTime = 1000;
        /// <summary>
        /// Static, so it and the static buffer below are shared by all instances; it holds the
        /// length of the last HandleRequests read.
        /// </summary>
        static int bytesRead = 0;

        public USBWand(USBCompositeDevice aUSBCompositeDevice)
        {
            usbCompositeDevice = aUSBCompositeDevice;
        }

        /// <summary>
        /// Fills aData completely by repeated reads, copying each chunk at offset done; e.g. a
        /// 100-byte array read as 64, then 36 bytes. A read returning 0 just loops again, and an
        /// empty array returns at once. retVal never changes, so every return is true.
        /// </summary>
        public bool ReadBulk(ref byte[] aData)
        {
            bool retVal = true;

            int done = 0;
            int numRead = 0;
            while (aData.Length != done)
            {
                // Sized to the bytes still missing, so a read can never run past the end of aData.
                byte[] tempBuf = new byte[aData.Length - done];

                numRead = usbCompositeDevice.WandStream.Read(tempBuf, 0, tempBuf.Length);

                if (numRead > 0)
                {
                    Array.Copy(tempBuf, 0, aData, done, numRead);

                    done += numRead;
                }
            }
            return retVal;
        }

        /// <summary>
        /// First byte of a host request; HandleRequests ignores any other value.
        /// </summary>
        enum ProtocolCommand : byte
        {
            GetVersion = 0x86,
            RecordMeasurement = 0x89,
            GetData = 0x90,
            GetTimestamp = 0x91,
            TurnOnLamp = 0x92,
            TurnOffLamp = 0x93,
            OpenShutter = 0x94,
            CloseShutter = 0x95,
            PowerOff = 0x99
        }

        private static byte[] buffer = new byte[512];

        public void HandleRequests()
        {
            try
            {
                // Returns without reading when the stream is not readable; a null WandStream
                // throws here and ends in the catch below.
                if (!usbCompositeDevice.WandStream.CanRead) return;                

                buffer[0] = 0;
                // One read of at most 512 bytes; the whole request must arrive in it, since no
                // further read is made for its arguments.
                bytesRead = usbCompositeDevice.WandStream.Read(buffer, 0, buffer.Length);

                if (bytesRead > 0)
                {
                    if (buffer[0] == (byte)ProtocolCommand.GetVersion)
                    {
                        // The reported version is fixed at 1.2.3.4.
                        var version = new Version(1, 2, 3, 4);

                        //create a buffer and fill it with the versions major, minor, revision and build in order
                        byte[] majorBytes = BitUtils.GetBytes((ushort)version.Major);
                        byte[] minorBytes = BitUtils.GetBytes((ushort)version.Minor);
                        byte[] revisionBytes = BitUtils.GetBytes((ushort)version.Revision);
                        byte[] buildBytes = BitUtils.GetBytes((ushort)version.Build);

                        Array.Copy(majorBytes, 0, versionBytes, 0, 2);
                        Array.Copy(minorBytes, 0, versionBytes, 2, 2);
                        Array.Copy(revisionBytes, 0, versionBytes, 4, 2);
                        Array.Copy(buildBytes, 0, versionBytes, 6, 2);

                        usbCompositeDevice.WandStream.Flush();
                        usbCompositeDevice.WandStream.Write(versionBytes, 0, versionBytes.Length);
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.GetTimestamp)
                    {
                        // Replies with DateTime.Now.Ticks as encoded by BitUtils.GetBytes; no
                        // request bytes beyond the command are used.
                        byte[] ticksBytes = BitUtils.GetBytes(DateTime.Now.Ticks);

                        //Send bytes
                        usbCompositeDevice.WandStream.Flush();
                        usbCompositeDevice.WandStream.Write(ticksBytes, 0, ticksBytes.Length);
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.TurnOffLamp)
                    {
                        Lamp.Off();
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.TurnOnLamp)
                    {
                        Lamp.On();
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.OpenShutter)
                    {
                        Shutter.Open();
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.CloseShutter)
                    {
                        Shutter.Close();
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.RecordMeasurement)
                    {
                        // Bytes 1-2 hold the scan count and bytes 3-4 the integration time; since
                        // only byte 0 of the static buffer is cleared, a request shorter than 5
                        // bytes leaves earlier contents in these positions.
                        scansToAverage = BitUtils.ToUShort(buffer, 1);
                        integrationTime = BitUtils.ToUShort(buffer, 3);

                        Beeper.On();

                        // Integration time is divided by 100 as a float, so 1000 becomes 10.0; the
                        // beeper stays on for the duration of the read.
                        Spectrometer.Read((integrationTime / 100f), scansToAverage);

                        Beeper.Off();

                        //Send bytes
                        usbCompositeDevice.WandStream.Flush();
                        // Replies with Spectrometer.LastSpectraBytes, the same array GetData sends
                        // on a later request.
                        usbCompositeDevice.WandStream.Write(Spectrometer.LastSpectraBytes, 0, Spectrometer.LastSpectraBytes.Length);
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.GetData)
                    {
                        usbCompositeDevice.WandStream.Flush();
                        usbCompositeDevice.WandStream.Write(Spectrometer.LastSpectraBytes, 0, Spectrometer.LastSpectraBytes.Length);
                    }
                    else if (buffer[0] == (byte)ProtocolCommand.PowerOff)
                    {
                        Device.PowerOff();
                    }
                }

            }
            catch
            {
                // Any exception from any command, including stream errors, ends here; the request
                // is dropped and only the beeper code named ERROR_BATTERY_LOW sounds.
                Beeper.SoundCode(Beeper.ERROR_BATTERY_LOW);
            }
        }
    }
}
