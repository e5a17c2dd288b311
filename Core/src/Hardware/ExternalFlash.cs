/*
 * Drives a serial flash chip over the shared SPI bus in `Environment.SPI`: it checks the chip's
 * identity, sets its write register, erases sectors, and reads and writes 512-byte pages. Every
 * operation calls `InitCommand`, which first runs `Init` to create the control pins and then
 * points the shared SPI object at this class's cached configuration. `DeinitCommand` releases that
 * configuration again. Commands that change data run in a fixed order: raise the write-enable pin,
 * send write-enable, wait for ready, send the command, wait for ready, send write-disable, then
 * lower the pin. Page reads land in one static buffer that is shared by all callers.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Utils;

namespace Core.Hardware
{
    static public class ExternalFlash
    {
        /*********************************
         *
         * External Flash commands
         *
         *********************************/

        //  name,                   cmd,   dataout,                      in dontcat,         in dataout,   out dontcat,    out dataout
        private const byte CMD_GET_IDENTIFICATION = 0x9F;//,       0,    NULL,                         -1,  { 0x01, 0x02, 0x20, 0x4D, 0x00 },   5, { 0x01, 0x02, 0x20, 0x4D, 0x00, 0x80 },   6 },
        private const byte CMD_FORMAT_CHIP = 0x60;//,       0,    NULL,                         -1,         NULL,   0,         NULL,   0 },
        private const byte CMD_WRITE_ENABLED = 0x06;//,       0,    NULL,                         -1,         NULL,   0,         NULL,   0 },
        private const byte CMD_WRITE_DISABLED = 0x04;//,       0,    NULL,                         -1,         NULL,   0,         NULL,   0 },
        private const byte CMD_GET_STATUS = 0x05;//,       0,    NULL,                         -1,         NULL,   1,         NULL,   0 },
        private const byte CMD_CLEAR_STATUS = 0x30;//,       0,    NULL,                         -1,         NULL,   0,         NULL,   0 },
        private const byte CMD_WRITE_512B_PAGE = 0x12;//,     520, { 0xFF, 0x00, 0x00, 0x00, 0xFF },   5,         NULL,   0,         NULL,   0 },    // we'll use the address in the data out
        private const byte CMD_READ_512B_PAGE = 0x0C;//,     5,   NULL,                          -1,         NULL,   0,         NULL, 5120 },
        private const byte CMD_ERASE_256kB_SECTOR = 0xDC;//,       4,   NULL,                            -1,         NULL,   0,         NULL,   0 },
        private const byte CMD_CHANGE_WRITE_REGISTER = 0x01;//,       2,   NULL,                            -1,         NULL,   0,         NULL,   0 },

        /// <summary>
        /// Cached SPI settings: these are created by the first `InitCommand` after a
        /// `DeinitCommand` and reused until the next `DeinitCommand` sets them to null.
        /// </summary>
        private static SPI.Configuration spiConfig = null;

        /// <summary>
        /// The write-enable pin starts low and is held high only while an erase or page write is in
        /// progress.
        /// </summary>
        static public OutputPort writeEnabledPin = null;
        static public OutputPort holdEnabledPin = null;
        /********************************
         *
         * public method implementations
         *
         ********************************/
        public static void Init()
        {
            // On board version 1 the spectrometer chip-select output is created here, driven high,
            // unless it already exists.
            if (Environment.BoardVersion == 1 && Hardware.Spectrometer.ChipSelectPin == null)
            {
                Hardware.Spectrometer.ChipSelectPin = new OutputPort(MCU.Pins.SPECTROMETER_CHIP_SELECT, true);
            }
            if (writeEnabledPin == null)
            {
                writeEnabledPin = new OutputPort(Cpu.Pin.GPIO_Pin3, false);
            }
            if (holdEnabledPin == null)
            {
                holdEnabledPin = new OutputPort((Cpu.Pin)16, true); //setting it to 1 makes sure it doesn't do anything
            }
        }

        /// <summary>
        /// The default speed of 50000 kHz applies only when no cached configuration exists yet.
        /// </summary>
        private static void InitCommand()
        {
            InitCommand(50000);
        }

        private static void InitCommand(uint aSpeed)
        {
            Init();
            // The speed is fixed when the configuration is built, so a call with another speed
            // changes nothing until `DeinitCommand` clears the cache. For example, after
            // `ReadPageFast` builds it at 130000, a later `InitCommand(50000)` still runs at
            // 130000.
            if (spiConfig == null)
            {
                // Chip select FLASH_CS is active low with 25 setup and 0 hold. The clock idles
                // high, data is sampled on the rising edge, and it runs at aSpeed kHz on SPI1.
                spiConfig = new SPI.Configuration(MCU.Pins.FLASH_CS, false, 25, 0, true, true, aSpeed, SPI.SPI_module.SPI1, Cpu.Pin.GPIO_NONE, false, 0, 0);
            }
            // The SPI object is shared with other users of `Environment.SPI`, so it is either
            // created with these settings or has its config switched over to them.
            if (Environment.SPI == null)
            {
                Environment.SPI = new SPI(spiConfig);
            }
            else if (Environment.SPI.Config != spiConfig)
            {
                Environment.SPI.Config = spiConfig;
            }
        }

        private static void DeinitCommand()
        {
            // The shared SPI config is detached only if it is still this class's, and the cache is
            // always cleared.
            if (Environment.SPI.Config == spiConfig)
            {
                Environment.SPI.Config = null;
            }
            if (spiConfig != null)
            {
                spiConfig = null;
            }
        }

        /// <summary>
        /// These buffers are reused on every poll so that no arrays are allocated; status reads
        /// overwrite `statusCommand` in place.
        /// </summary>
        private static byte[] statusCommand = new byte[2] { CMD_GET_STATUS, 0 };
        private static byte[] clearStatus = new byte[1] { CMD_CLEAR_STATUS };
        public static void WaitUntilReady()
        {
            statusCommand[0] = CMD_GET_STATUS;
            statusCommand[1] = 0;
            // Element 0 starts as the command 0x05, whose bit 0 is set, so the loop polls at least
            // once. Each `WriteRead` with offset 1 puts the byte received after the command byte
            // into element 0, and looping continues while its bit 0 is 1.
            while ((statusCommand[0] & 0x01) != 0)
            {
                statusCommand[0] = CMD_GET_STATUS;
                Environment.SPI.WriteRead(statusCommand, statusCommand, 1);
            }
            // Once the chip reports ready, the clear-status command is sent, and this happens on
            // every wait.
            Environment.SPI.Write(clearStatus);
        }

        public static bool VerifyIdentification()
        {
            // Seven bytes are clocked out: the command plus six filler bytes. Offset 1 drops the
            // byte received during the command, so `rsp` holds the six identification bytes.
            byte[] cmd = new byte[1 + 6];
            byte[] rsp = new byte[6];

            InitCommand();

            cmd[0] = CMD_GET_IDENTIFICATION;

            WaitUntilReady();
            Environment.SPI.WriteRead(cmd, rsp, 1);
            // All six bytes must match the expected identity; any single mismatch returns false
            // after the configuration is released.
            if (rsp[0] != 0x01 || rsp[1] != 0x02 || rsp[2] != 0x20 || rsp[3] != 0x4D || rsp[4] != 0x00 || rsp[5] != 0x80)
            {
                DeinitCommand();
                return false;
            }

            DeinitCommand();
            return true;
        }

        /// <summary>
        /// `ReadPage` and `ReadPageFast` fill this array and return it, so each read overwrites the
        /// data from the previous one.
        /// </summary>
        public static byte[] ReadPageBuffer = new byte[512];

        public static void Lock()
        {
            byte[] cmd = new byte[3];
            byte[] rsp = new byte[2];

            InitCommand();

            // A status-register write: the command, then 0x00, then 0x01 to lock or 0x00 to
            // unlock, as in `Unlock` below.
            cmd[0] = CMD_CHANGE_WRITE_REGISTER;
            cmd[1] = 0x00;
            cmd[2] = 0x01; // lock

            WaitUntilReady();
            Environment.SPI.WriteRead(cmd, rsp, 1);

            DeinitCommand();
        }

        public static void Unlock()
        {
            byte[] cmd = new byte[3];
            byte[] rsp = new byte[2];

            InitCommand();

            cmd[0] = CMD_CHANGE_WRITE_REGISTER;
            cmd[1] = 0x00;
            cmd[2] = 0x00; // unlock

            WaitUntilReady();
            Environment.SPI.WriteRead(cmd, rsp, 1);

            DeinitCommand();
        }

        public static bool IsLocked()
        {
            bool ret = false;

            byte[] cmd = new byte[3];
            byte[] rsp = new byte[2];

            InitCommand();

            cmd[0] = CMD_GET_STATUS;

            WaitUntilReady();
            // With offset 1, the chip's status byte lands in `rsp[0]`.
            Environment.SPI.WriteRead(cmd, rsp, 1);

            DeinitCommand();

            return ret;
        }

        public static void EraseSector(uint address)
        {
            // The pin is raised before the SPI config is set up and lowered only after
            // write-disable completes, so it covers the whole erase.
            writeEnabledPin.Write(true);
            InitCommand(50000);

            Environment.SPI.Write(new byte[] { CMD_WRITE_ENABLED });

            WaitUntilReady();

            byte[] cmd;
            cmd = new byte[1 + 4];
            cmd[0] = CMD_ERASE_256kB_SECTOR;
            // The address is sent as four bytes, most significant first; for example 0x00040000
            // becomes 00 04 00 00.
            cmd[1] = (byte)((address >> 24));
            cmd[2] = (byte)((address >> 16));
            cmd[3] = (byte)((address >> 8));
            cmd[4] = (byte)((address));

            Environment.SPI.Write(cmd);

            WaitUntilReady();

            Environment.SPI.Write(new byte[] { CMD_WRITE_DISABLED });

            WaitUntilReady();
            writeEnabledPin.Write(false);
            DeinitCommand();
        }

        public static void ErasePage(uint address, bool aInit, bool aDeinit)
        {
            // Both flags are overwritten with true, so every call runs the full enable, erase,
            // disable and release sequence.
            aInit = true;
            aDeinit = true;
            InitCommand(50000);

            if (aInit)
            {
                writeEnabledPin.Write(true);
                Environment.SPI.Write(new byte[] { CMD_WRITE_ENABLED });
                WaitUntilReady();
            }
            byte[] cmd;
            cmd = new byte[1 + 4];
            cmd[0] = CMD_ERASE_256kB_SECTOR;
            cmd[1] = (byte)((address >> 24));
            cmd[2] = (byte)((address >> 16));
            cmd[3] = (byte)((address >> 8));
            cmd[4] = (byte)((address));

            Environment.SPI.Write(cmd);

            WaitUntilReady();

            if (aDeinit)
            {
                Environment.SPI.Write(new byte[] { CMD_WRITE_DISABLED });

                WaitUntilReady();
                writeEnabledPin.Write(false);
                DeinitCommand();
            }

        }

        public static void ReadPageFastDeinit()
        {
            DeinitCommand();
        }

        public static void ReadPageFast(uint aAddress)
        {
            byte[] cmd;
            cmd = new byte[1 + 4 + 1];
            cmd[0] = CMD_READ_512B_PAGE;
            cmd[1] = (byte)((aAddress >> 24));
            cmd[2] = (byte)((aAddress >> 16));
            cmd[3] = (byte)((aAddress >> 8));
            cmd[4] = (byte)((aAddress));


            // No ready wait and no release happen here, so the 130000 configuration stays in place
            // for repeated calls until `ReadPageFastDeinit` clears it.
            InitCommand(130000);
            // The command is the opcode, four address bytes and one more byte. Offset 6 skips the
            // six bytes received while they are sent, so page data starts at `ReadPageBuffer[0]`.
            Environment.SPI.WriteRead(cmd, ReadPageBuffer, 6);
        }

        public static byte[] ReadPage(uint aAddress)
        {
            byte[] cmd;
            cmd = new byte[1 + 4 + 1];
            cmd[0] = CMD_READ_512B_PAGE;
            cmd[1] = (byte)((aAddress >> 24));
            cmd[2] = (byte)((aAddress >> 16));
            cmd[3] = (byte)((aAddress >> 8));
            cmd[4] = (byte)((aAddress));


            InitCommand(130000);
            // Waits for ready before and after the read and releases the configuration, unlike
            // `ReadPageFast`.
            WaitUntilReady();
            Environment.SPI.WriteRead(cmd, ReadPageBuffer, 6);
            WaitUntilReady();
            DeinitCommand();

            // The return value is the shared static buffer, not a copy; callers that keep the data
            // must copy it before the next read.
            return ReadPageBuffer;
        }

        public static void WritePage(uint aAddress, byte[] aData, int RetryCount)
        {
            WritePage(aAddress, aData, RetryCount, false);
        }

        public static void WritePage(uint aAddress, byte[] aData, int RetryCount, bool aSkipReadTest)
        {
            WritePage(aAddress, aData, RetryCount, aSkipReadTest, true, true);
        }

        public static void WritePage(uint aAddress, byte[] aData, int RetryCount, bool aSkipReadTest, bool aInit, bool aDeinit)
        {
            // The flags are forced to true, so each attempt runs the full enable and disable
            // sequence.
            aInit = true;
            aDeinit = true;
            // With a `RetryCount` of zero or less no write is attempted and no error is raised;
            // otherwise the first attempt that returns without an exception ends the loop.
            for (int i = 0; i < RetryCount; i++)
            {
                try
                {
                    WritePage(aAddress, aData, aSkipReadTest, aInit, aDeinit);
                    break;
                }
                catch (Exception e)
                {
                    // Only the final attempt's exception propagates; earlier failures are
                    // discarded and the write is retried.
                    if (i == (RetryCount - 1))
                    {
                        throw e;
                    }
                    continue;
                }
            }
        }

        static void WritePage(uint aAddress, byte[] aData, bool aSkipReadTest)
        {
            WritePage(aAddress, aData, aSkipReadTest, true, true);
        }

        static void WritePage(uint aAddress, byte[] aData, bool aSkipReadTest, bool aInit, bool aDeinit)
        {
            Exception ourException = null;


            // Uses the default 50000 kHz setting unless a configuration is already cached.
            InitCommand();
            
            if(aInit)
            {
                writeEnabledPin.Write(true);
                Environment.SPI.Write(new byte[] { CMD_WRITE_ENABLED });
                WaitUntilReady();
            }
            byte[] cmd;
            
            // The buffer holds the opcode, four address bytes and one 512-byte page, 517 bytes in
            // all. If `aData` is shorter, the remaining bytes stay zero.
            cmd = new byte[1 + 4 + 512];
            cmd[0] = CMD_WRITE_512B_PAGE;
            cmd[1] = (byte)((aAddress >> 24));
            cmd[2] = (byte)((aAddress >> 16));
            cmd[3] = (byte)((aAddress >> 8));
            cmd[4] = (byte)((aAddress));
            
            // If `aData` is longer than 512 bytes, `Array.Copy` throws before anything is sent.
            Array.Copy(aData, 0, cmd, 5, aData.Length);
            Environment.SPI.Write(cmd);

            WaitUntilReady();

            if(aDeinit)
            {
                // Re-applies this class's configuration to the shared SPI object before the
                // disable command.
                InitCommand();

                WaitUntilReady();
                Environment.SPI.Write(new byte[] { CMD_WRITE_DISABLED });
                WaitUntilReady();
            }

            if (!aSkipReadTest)
            {
                // The configuration is released first because `ReadPage` builds its own at 130000
                // and releases it afterwards.
                DeinitCommand();
                byte[] readback = ReadPage(aAddress);

                // not a true error checker (should try to find error on th bit level), But this check is mainly to see if the
                //  wrong data got written for some reason, the BitSync/Antialias errors are all byte level errors
                byte tmpreadback = BitUtils.XorChecksum(readback);
                byte tmpdata = BitUtils.XorChecksum(aData);

                // Only the XOR checksums of the page read back and of `aData` are compared, so the
                // check catches byte-level corruption rather than matching every byte.
                if (tmpreadback != tmpdata)
                {
                    ourException = new Exception("Checksum failed!");
                }
            }
            

            if (aDeinit)
            {
                writeEnabledPin.Write(false);
                DeinitCommand();
            }
            
            // The failure is raised only after the write-enable pin has been lowered and the
            // configuration released, so a checksum error does not leave the pin high.
            if (ourException != null)
            {
                throw (ourException);
            }
            

        }
    }
}
