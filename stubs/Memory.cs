// Stand-in for the board's memories: external RAM at 0x60000000 (zero at power-on, kept over a
// reboot), internal flash at 0x080C0000 with its controller registers, and the NOR flash chip
// contents; flash is kept in the device folder between runs.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Memory
    {
        public const uint RamBase = 0x60000000, FlashBase = 0x080C0000;
        public static readonly byte[] Ram = new byte[0x20000];
        public static byte[] Internal = new byte[3 * 1024 * 1024];
        public static byte[] Nor = new byte[0];
        static readonly Dictionary<uint, uint> registers = new Dictionary<uint, uint>();
        const uint KEYR = 0x40023C04, SR = 0x40023C0C, CR = 0x40023C10, LOCK = 1u << 31;
        static int keyStep;

        static string File(string name) { return Path.Combine(Board.Folder, name); }

        public static void Load()
        {
            for (int i = 0; i < Internal.Length; i++) Internal[i] = 0xFF;
            if (System.IO.File.Exists(File("internal-flash.bin"))) Internal = System.IO.File.ReadAllBytes(File("internal-flash.bin"));
            if (System.IO.File.Exists(File("external-flash.bin"))) Nor = System.IO.File.ReadAllBytes(File("external-flash.bin"));
            if (System.IO.File.Exists(File("ram-over-reboot.bin")))
            {
                byte[] kept = System.IO.File.ReadAllBytes(File("ram-over-reboot.bin"));
                Array.Copy(kept, Ram, Math.Min(kept.Length, Ram.Length));
                System.IO.File.Delete(File("ram-over-reboot.bin"));
            }
            registers[CR] = LOCK;
        }

        /// <summary>Set once a reboot has handed the device to a new process.</summary>
        public static bool HandedOver;

        public static void Save()
        {
            lock (Board.Sync)
            {
                if (HandedOver) return;
                System.IO.File.WriteAllBytes(File("internal-flash.bin"), Internal);
                System.IO.File.WriteAllBytes(File("external-flash.bin"), Nor);
            }
        }

        public static void SaveRamForReboot() { System.IO.File.WriteAllBytes(File("ram-over-reboot.bin"), Ram); }

        public static void Read(uint address, byte[] buffer, int offset, int count)
        {
            lock (Board.Sync)
            {
                if (address >= RamBase && address < RamBase + Ram.Length)
                    Array.Copy(Ram, address - RamBase, buffer, offset, count);
                else if (address >= FlashBase && address < FlashBase + Internal.Length)
                    Array.Copy(Internal, address - FlashBase, buffer, offset, count);
                else
                    throw new ArgumentOutOfRangeException("address");
            }
        }

        public static void Write(uint address, byte[] buffer, int offset, int count)
        {
            lock (Board.Sync)
            {
                if (address >= RamBase && address < RamBase + Ram.Length)
                    Array.Copy(buffer, offset, Ram, address - RamBase, count);
                else if (address >= FlashBase && address < FlashBase + Internal.Length)
                {
                    // Flash programs only while CR.PG is set, and only clears bits.
                    if ((Register(CR) & 1) == 0 || (Register(CR) & LOCK) != 0) return;
                    for (int i = 0; i < count; i++) Internal[address - FlashBase + i] &= buffer[offset + i];
                }
                else
                    throw new ArgumentOutOfRangeException("address");
            }
        }

        public static uint Register(uint address)
        {
            // SR always reads as zero, so the flash controller never reports busy or an error,
            // even after a write that was silently dropped.
            lock (registers) { uint v; return address == SR ? 0 : registers.TryGetValue(address, out v) ? v : 0; }
        }

        public static void SetRegister(uint address, uint value)
        {
            lock (registers)
            {
                if (address == KEYR)
                {
                    // A wrong key only resets the sequence here, unlike the hardware controller,
                    // where a wrong sequence locks CR until the next reset.
                    keyStep = value == 0x45670123 ? 1 : (keyStep == 1 && value == 0xCDEF89AB ? 2 : 0);
                    if (keyStep == 2) registers[CR] &= ~LOCK;
                    return;
                }
                if (address == CR)
                {
                    if ((registers[CR] & LOCK) != 0) return;
                    // SER with STRT erases the sector in SNB; sector 10 is the 128 KiB at 0x080C0000,
                    // the font table that FontLoader rewrites.
                    if ((value & 2) != 0 && (value & (1u << 16)) != 0 && ((value >> 3) & 0x1F) == 10)
                        lock (Board.Sync) for (int i = 0; i < 0x20000; i++) Internal[i] = 0xFF;
                    // Only an erase of sector 10 has an effect here; requests for any other sector
                    // are ignored, and STRT is cleared at once, as if every erase finished
                    // instantly.
                    value &= ~(1u << 16);
                }
                registers[address] = value;
            }
        }

        // The NOR flash chip (a 64 MiB part with 512-byte pages and 256 KiB sectors).
        public static void NorRead(uint address, byte[] into, int offset, int count)
        {
            lock (Board.Sync)
                for (int i = 0; i < count; i++)
                    into[offset + i] = address + i < Nor.Length ? Nor[address + i] : (byte)0xFF;
        }

        public static void NorErase(uint address)
        {
            uint start = address / 262144 * 262144;
            lock (Board.Sync)
                for (uint i = start; i < start + 262144 && i < Nor.Length; i++) Nor[i] = 0xFF;
        }

        public static void NorProgram(uint address, byte[] data, int offset, int count)
        {
            lock (Board.Sync)
            {
                if (address + count > Nor.Length)
                {
                    int size = (int)((address + count + 262143) / 262144 * 262144);
                    byte[] grown = new byte[size];
                    for (int i = Nor.Length; i < size; i++) grown[i] = 0xFF;
                    Array.Copy(Nor, grown, Nor.Length);
                    Nor = grown;
                }
                for (int i = 0; i < count; i++) Nor[address + i] &= data[offset + i];
            }
        }
    }
}
