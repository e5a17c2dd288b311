using System;
using Microsoft.SPOT;
using System.Threading;
using Microsoft.SPOT.Hardware;
using System.Runtime.CompilerServices;
using GHI.OSHW.Hardware;
using GHI.OSHW.Hardware.LowLevel;      // Required to encapsulates all the memory-mapped registers

namespace Core.Hardware
{
	#region InternalFlash

	/// <summary>
	/// Raw byte storage in 3 MB of internal flash starting at 0x080C0000. Addresses passed in are
	/// offsets from that base.
	/// </summary>
	public static class InternalFlash
	{

		public static uint StorageAddressBase = 0x080C0000;
		private static uint StorageSize;
		private static uint StorageAddressMax;						// Max storage 

		//
		// Memory Mapped Registers

		// Register definitions.


		private static uint Flash_ACR = 0x40023C00 + 0x00;
		private static uint Flash_KEYR = 0x40023C00 + 0x04;
		private static uint Flash_OPTKEYR = 0x40023C00 + 0x08;
		private static uint Flash_SR = 0x40023C00 + 0x0C;
		private static uint Flash_CR = 0x40023C00 + 0x10;
		private static uint Flash_OPTCR = 0x40023C00 + 0x14;

		// Register pointers for pseudo object oriented access.
		// Each object is a physical address in memory and is mapped as the name and described in the datasheet. 

		static Register ACR;              // Flash Access Control Register
		static Register KEYR;             // Flash Key Register 
		static Register OPTKEYR;    // Flash Options Key register
		static Register SR;               // Flash Status Register
		static Register CR;               // Flash Control Register
		static Register OPTCR;       // Flash Options Control Register

		//
		// Bit masks - came from datasheet

		private static uint FLASH_KEY1 = 0x45670123;       // Flash Write access unlock key sequence is FLASH_KEY1 then FLASH_KEY2
		private static uint FLASH_KEY2 = 0xCDEF89AB;

		private static uint FLASH_SR_BSY = 1u << 16;       //         16 BSY Flash Busy - when 1 erase or program operation in progress

		private static uint FLASH_CR_PG = 1u << 0;       //          0 PG            Program to clear bits (but not necessarily set bits) - bits to be programmed must be in 0xFF state following a Sector Erase command
		private static uint FLASH_CR_SER = 1u << 1;       //          1 SER            Sector Erase
		private static uint FLASH_CR_SNB_0 = 1u << 3;       //          Sector Number - Select which sector to erase
		private static uint FLASH_CR_STRT = 1u << 16;       //         16 STRT          Set to 1 to start erase operation.
		private static uint FLASH_CR_LOCK = 1u << 31;       //         31 LOCK          Lock or unlock- Writes to the FLASH_CR Register are by default disabled. 
														   //         Lock must be done after writing is complete. Lock is automatically set on a failed erase operation.		
		private static uint FLASH_PSIZE_BYTE = (0u << 8);  //		Program Size, 0 = byte, 1 = half word, 2 = word, 3 = double
		private static uint CR_PSIZE_MASK = 0xFFFFFCFF;


		public static void Init()
		{
			StorageSize = 3 * 1024 * 1024;

			StorageAddressMax = StorageAddressBase + StorageSize - 1;

			ACR = new Register(Flash_ACR);
			KEYR = new Register(Flash_KEYR);
			OPTKEYR = new Register(Flash_OPTKEYR);
			SR = new Register(Flash_SR);
			CR = new Register(Flash_CR);
			OPTCR = new Register(Flash_OPTCR);

		}

		public static uint Length
		{
			get
			{
				return StorageSize;
			}
		}

		/// <summary>
		/// The two keys must be written in this order and only while the controller is locked; a
		/// wrong sequence keeps it locked until reset.
		/// </summary>
		public static void UnlockFlash()
		{
			if ((CR.Read() & FLASH_CR_LOCK) != 0)
			{ 		// bit 31 is 1, waiting to unlock
				KEYR.Write(FLASH_KEY1);
				KEYR.Write(FLASH_KEY2);
			}
		}

		public static void LockFlash()
		{
			CR.Write(CR.Read() | FLASH_CR_LOCK);
		}

		/// <summary>
		/// Only the start address is range-checked, so a length running past the end is not
		/// rejected here.
		/// </summary>
		public static void Read(byte[] buffer, uint storageAddress, int bufferIndex, int length)
		{
			uint address;

			address = storageAddress + StorageAddressBase;
			if (address > StorageAddressMax)
			{
				throw new IndexOutOfRangeException();
			}
			AddressSpace.Read(address, buffer, bufferIndex, length);
		}

		public static void Write(byte[] buffer, uint storageAddress, int bufferIndex, int length)
		{
			Write(buffer, storageAddress, bufferIndex, length, true, true);
		}

		/// <summary>
		/// Programming can only clear bits, so the target bytes must have been erased to 0xFF
		/// first. Bytes are written one at a time in byte program size. The lock is restored in
		/// finally even if a write throws.
		/// </summary>
		public static void Write(byte[] buffer, uint storageAddress, int bufferIndex, int length, bool aInit, bool aDeinit)
		{

			// Both flags are forced true, so every call unlocks and relocks regardless of what the
			// caller passes.
			aInit = true;
			aDeinit = true;

			uint address;

			address = storageAddress + StorageAddressBase;
			if (address > StorageAddressMax)
			{
				throw new IndexOutOfRangeException();
			}
			if ((bufferIndex + length) > buffer.Length)
			{
				throw new IndexOutOfRangeException();
			}

			try
			{
				// unlock
				if (aInit)
				{
					UnlockFlash();
					if ((CR.Read() & FLASH_CR_LOCK) != 0)
					{   // bit 31 is 1, unsuccessful unlock 
						throw new NotSupportedException();
					}
				}

				// The size bits are cleared before OR-ing in the byte size, since a leftover
				// larger size would mismatch the 1-byte writes.
				uint mm = CR.Read();
				mm = mm & CR_PSIZE_MASK;                             // first clear the size mask bits
				CR.Write(mm | FLASH_PSIZE_BYTE | FLASH_CR_PG);       // As PG is never cleared, it is important that other writes must include the PG bit being set. 

				for (int i = bufferIndex; i < (bufferIndex + length) ; i++)
				{
					AddressSpace.Write(address + (uint)(i - bufferIndex), buffer, i, 1);
				}
			
				CR.Write(CR.Read() & ~FLASH_CR_PG);
				

			}

			finally
			{
				if (aDeinit)
				{
					LockFlash();
				}
			}

		}



		/// <summary>
		/// Erases only sector 10, the 128 KB at the storage base; the loop runs exactly once. It
		/// waits on BSY, polling every 10 ms, before relocking.
		/// </summary>
		public static void EraseSectors()
		{
			for (byte sector = 10; sector < 11 ; sector++)
			{
				UnlockFlash();

				uint mm;
				mm = (((sector) * FLASH_CR_SNB_0) | FLASH_CR_SER);
				CR.Write(mm);
				mm = mm | FLASH_CR_STRT;
				CR.Write(mm);
				CR.Write(mm);
				while ((SR.Read() & FLASH_SR_BSY) != 0)
				{
					Thread.Sleep(10);
				}
				LockFlash();
			}
		}
	}
	#endregion
}
