/*
 * Runs the power-on check of the external flash chip in its constructor. It shows a status line,
 * asks the hardware layer to verify the chip's identification, and on failure shows an error
 * screen, sounds an error code and switches the power off.
 */
using System;
using Core.Hardware;
using Core.Text;
using Core.UI;
using Core.Utils;

namespace Controller.POST
{
    public class ExternalFlash
    {
        public ExternalFlash()
        {
            Drawing.DrawRectangle(0, 195, 400, 50, true, Drawing.PixelColor.White);
            SmallFont.DrawString(ref Display.Buffer, Phrases.Common.TESTING_INTERNAL_FLASH + "...", 5, 205);
            Display.Update(Display.Buffer);

            bool isValid = Core.Hardware.ExternalFlash.VerifyIdentification();

            if (!isValid)
            {
                Drawing.DrawRectangle(25, 100, 45, 75, true, Drawing.PixelColor.White);
                Drawing.DrawRectangle(105, 100, 210, 75, true, Drawing.PixelColor.White);

                // DrawMultiline draws over Display.Buffer, so the boot screen is saved to SRAM
                // first and the matching Read below copies it back before the display is turned
                // off.
                GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Core.Hardware.SRAM.MemoryMap.BootupTemporaryScreenBuffer, Display.Buffer, 0, Display.Buffer.Length);

                Beeper.ErrorCode(Beeper.ERROR_SETTINGS_CORRUPT);

                Core.Screens.GenericMessage.DrawMultiline(
                    "ERROR!",
                    "Flash Communication Failure",
                    new[]
                    {
                        "This instrument cannot communicate with on-board external" ,
                        "flash memory required for operation.  This device will",
                        "now shutdown."
                    },
                    true);
                GHI.OSHW.Hardware.LowLevel.AddressSpace.Read((uint)Core.Hardware.SRAM.MemoryMap.BootupTemporaryScreenBuffer, Display.Buffer, 0, Display.Buffer.Length);
                Display.Off();
                AnalogVoltage.Disable();
                PowerSwitch.Off();
            }
        }
    }
}
