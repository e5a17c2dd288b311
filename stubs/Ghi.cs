// Stand-in for the GHI OSHW board library: RTC, SD card mount, software I2C and the low-level
// memory access, acting on the simulated board.
using System;
using System.IO;
using StandIn;

namespace GHI.OSHW.Hardware
{
    /// <summary>
    /// The RTC keeps an offset from the machine's UTC time in the device folder; without one it
    /// reads the local time.
    /// </summary>
    public static class RTC
    {
        static string File { get { Board.Start(); return Path.Combine(Board.Folder, "rtc-offset.txt"); } }

        public static DateTime GetTime()
        {
            long offset = (DateTime.Now - DateTime.UtcNow).Ticks;
            if (System.IO.File.Exists(File)) long.TryParse(System.IO.File.ReadAllText(File).Trim(), out offset);
            return new DateTime(DateTime.UtcNow.Ticks + offset);
        }

        public static void Initialize() { }
        public static void SetTime(DateTime time) { System.IO.File.WriteAllText(File, (time.Ticks - DateTime.UtcNow.Ticks).ToString()); }
    }

    /// <summary>Mounting makes the card folder appear at /SD, where MONO_IOMAP maps \SD.</summary>
    public static class StorageDev
    {
        public static void MountSD()
        {
            Board.Start();
            if (!Board.CardIn) throw new IOException("No SD card");
            var ln = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ln", "-sfn \"" + Board.CardFolder + "\" /SD") { UseShellExecute = false });
            ln.WaitForExit();
        }
    }

    public static class SoftwareI2CBus
    {
        public static bool DirectI2CWriteRead(Microsoft.SPOT.Hardware.Cpu.Pin sda, Microsoft.SPOT.Hardware.Cpu.Pin scl, int clockKHz, ushort address,
            byte[] writeBuffer, int writeOffset, int writeLength, byte[] readBuffer, int readOffset, int readLength, out int written, out int read)
        {
            if (writeLength > 0) I2C.LastWrite = writeBuffer[writeOffset];
            written = writeLength;
            read = 0;
            return true;
        }
    }
}

namespace GHI.OSHW.Hardware.LowLevel
{
    public static class AddressSpace
    {
        public static void Read(uint address, byte[] buffer, int offset, int count) { Board.Start(); Memory.Read(address, buffer, offset, count); }
        public static void Write(uint address, byte[] buffer, int offset, int count) { Board.Start(); Memory.Write(address, buffer, offset, count); }
    }

    public class Register
    {
        readonly uint address;
        public Register(uint address) { Board.Start(); this.address = address; }
        public uint Read() { return Memory.Register(address); }
        public void Write(uint value) { Memory.SetRegister(address, value); }
        public void SetBits(uint mask) { Write(Read() | mask); }
    }
}

namespace StandIn
{
    /// <summary>The board-id expander on the software I2C bus drives pin 51 from the last byte written.</summary>
    public static class I2C { public static byte LastWrite; }
}
