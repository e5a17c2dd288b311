/*
 * Holds fixed addresses for data blocks inside one memory region that starts at 0x60000000. Each
 * `End` value equals the next block's `Start`, so the blocks are contiguous.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Core.Utils;

namespace Core.Hardware
{
    public class SRAM
    {
        public SRAM()
        {
        }

        public enum MemoryMap : uint
        {
            /// <summary>
            /// The two blank-screen blocks and the boot screen buffer each span 0x3252 bytes, 12882
            /// in decimal.
            /// </summary>
            MemoryTestBlockStart = 0x60000000,
            MemoryTestBlockEnd = 0x60003252,
            TinyFontSRAMStart = 0x60003252,
            TinyFontSRAMEnd = 0x60003A86,
            SmallFontSRAMStart = 0x60003A86,
            SmallFontSRAMEnd = 0x60005A36,
            LargeFontSRAMStart = 0x60005A36,
            LargeFontSRAMEnd = 0x60006C4E,
            Blank_Screen_Inverted = 0x60006C4E,
            Blank_Screen_InvertedEnd = 0x60009EA0,
            Blank_Screen_Normal = 0x60009EA0,
            Blank_Screen_NormalEnd = 0x6000D0F2,
            BeginningOfTempSpace = 0x6000D0F2,
            /// <summary>
            /// This shares its address with `BeginningOfTempSpace`, so the boot screen buffer
            /// occupies the start of the temporary area.
            /// </summary>
            BootupTemporaryScreenBuffer = 0x6000D0F2,
            /// <summary>
            /// The spectra blocks sit 0x400 apart, giving 1024 bytes each, up to
            /// `EndOfReservedSpace`.
            /// </summary>
            ShutterClosedAutomaticIntegrationTimeSpectraBytes = 0x60010344,
            ShutterOpenAutomaticIntegrationTimeSpectraBytes = 0x60010744,
            LampOnShutterClosedSpectraBytes = 0x60010B44,
            LampOnShutterOpenSpectraBytes = 0x60010F44,
            LampOffShutterOpenSpectraBytes = 0x60011344,
            LampOffShutterClosedSpectraBytes = 0x60011744,
            Spectrometer_Temp_1 = 0x60011B44,
            Spectrometer_Temp_2 = 0x60011F44,
            Spectrometer_Temp_3 = 0x60012344,
            ReflectanceSpectraBytesStart = 0x60012744,
            TempSpectraBytesStart = 0x60012B44,
            EndOfReservedSpace = 0x60012F44
        };
    }
}
