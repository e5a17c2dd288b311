/*
 * Runs the power-on SRAM check in its constructor. A copy of the live display buffer is written to
 * the SRAM test block, read back over that copy and compared with the original. A mismatch or any
 * exception sounds the SRAM error code and powers the device down.
 */
using System;
using Core.Hardware;
using Core.UI;
using Core.Utils;

namespace Controller.POST
{
    public class SRAM
    {
		public SRAM()
		{
            bool result = false;
            try
            {
                // The clone is a separate array to read into, so the comparison is made against
                // the untouched Display.Buffer.
                byte[] oldBuffer = (byte[])Display.Buffer.Clone();
                GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Core.Hardware.SRAM.MemoryMap.MemoryTestBlockStart, oldBuffer, 0, Display.Buffer.Length);
                GHI.OSHW.Hardware.LowLevel.AddressSpace.Read((uint)Core.Hardware.SRAM.MemoryMap.MemoryTestBlockStart, oldBuffer, 0, Display.Buffer.Length);

                result = BitUtils.CompareBytes(oldBuffer, Display.Buffer);
            }
			catch  { }

            if (!result)
            {
                Beeper.ErrorCode(Beeper.ERROR_INIT_SRAM);
                Display.Off();
                AnalogVoltage.Disable();
                PowerSwitch.Off();
            }
		}
    }
}
