/*
 * Holds the microcontroller pin numbers for several board layouts and chooses one at startup. The
 * Pins fields start at values built from PinLabels. SetLayout() reads the board identity through
 * PCB, records version data in Environment, and calls SetLayout(LayoutVersion) to overwrite
 * selected fields with that layout's pin numbers. The fields are static and shared, so code such
 * as Shutter that reads them must run after a layout is chosen. Each layout case rewrites only the
 * fields it names and leaves the rest at their earlier values.
 */
using System;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
	public static class MCU
	{
		/// <summary>
		/// Pin fields are static and shared by all callers, but the layout methods are instance
		/// methods, so a Pins object has to be created to switch layouts; the two OutputPort fields
		/// belong to that object.
		/// </summary>
		public class Pins
		{
			/// <summary>
			/// PIN_SETTINGS
			/// </summary>

			public enum LayoutVersion : int
			{
				/// <summary>
				/// Unknown is the value until a layout is chosen; SetLayout(LayoutVersion) has no
				/// case for it, so passing it only records Layout and moves no pins.
				/// </summary>
				Unknown		= 0,
				DEC_2013 	= 2,
				JAN_2014	= 3,
				DEC_2014	= 4,
				MAR_2015	= 5,
				SEP_2016	= 6
			}

			/// <summary>
			/// Same value as PinLabels.NOT_CONNECTED; the SEP_2016 case writes the framework's
			/// Cpu.Pin.GPIO_NONE rather than this constant.
			/// </summary>
			public const Cpu.Pin GPIO_NONE = (Cpu.Pin) (-1);
			/// <summary>
			/// No layout case reassigns the three board ID bits, so they stay G_15 (111), D_3 (51)
			/// and E_0 (64) on every board.
			/// </summary>
			public static Cpu.Pin	BOARD_ID_PIN_BIT_0				= PinLabels.G_15;
			public static Cpu.Pin	BOARD_ID_PIN_BIT_1				= PinLabels.D_3;
			public static Cpu.Pin	BOARD_ID_PIN_BIT_2				= PinLabels.E_0;

			public static Cpu.Pin	GPS_RESET_ESP_RESET				= PinLabels.B_7;
			public static Cpu.Pin	GPS_BOOT_PIN					= PinLabels.E_4;
			public static Cpu.Pin	GPS_ON							= PinLabels.F_6;

			public static Cpu.Pin	WIFI_BOOT_ESP_GPIO_0			= PinLabels.D_7;


			public static Cpu.Pin	FLASH_CS						= PinLabels.A_2;
			/// <summary>
			/// The raw number 26 matches PinLabels.B_10; no layout case reassigns FLASH_CS2.
			/// </summary>
			public static Cpu.Pin	FLASH_CS2						= (Cpu.Pin)26;

			public static Cpu.Pin	BEEPER_STATE					= PinLabels.B_12;
			
			public static Cpu.Pin	BACKLIGHT_3						= PinLabels.F_10;
			public static Cpu.Pin	BACKLIGHT_2						= PinLabels.E_2;
			public static Cpu.Pin	BACKLIGHT_1						= PinLabels.E_6;
			public static Cpu.Pin	POWER_STATE						= PinLabels.B_14;

			public static Cpu.Pin	SPECTROMETER_CHIP_SELECT		= PinLabels.B_1;
			/// <summary>
			/// Raw numbers here follow the PinLabels numbering: 35 is C_3, 14 is A_14 and 47 is
			/// C_15.
			/// </summary>
			public static Cpu.Pin	SPECTROMETER_BUSY				= (Cpu.Pin) 35;
			public static Cpu.Pin	SPECTROMETER_UPSTART			= (Cpu.Pin) 14;
			public static Cpu.Pin	SPECTROMETER_EOS				= (Cpu.Pin)47;

			public static Cpu.Pin	DISPLAY_CHIP_SELECT				= PinLabels.C_6;
			public static Cpu.Pin	DISPLAY_ON						= PinLabels.C_8;
			public static Cpu.Pin	ANALOG_POWER_STATE				= (Cpu.Pin)45;
			public static Cpu.Pin	SD_DETECT						= (Cpu.Pin)51;
			public static Cpu.Pin	KEY_PRESSED						= (Cpu.Pin)61;
			public static Cpu.Pin	LAMP_STATE						= PinLabels.D_14;
			public static Cpu.Pin	SHUTTER_STATE					= PinLabels.D_15;
			public static Cpu.Pin	SHUTTER_DIRECTION				= PinLabels.F_10;

			public static Cpu.Pin	KEY_ROW_1						= PinLabels.C_1;
			public static Cpu.Pin	KEY_ROW_2						= PinLabels.C_2;
			public static Cpu.Pin	KEY_COLUMN_1					= PinLabels.E_7;
			public static Cpu.Pin	KEY_COLUMN_2					= PinLabels.E_8;
			public static Cpu.Pin	KEY_COLUMN_3					= PinLabels.E_9;
			public static Cpu.Pin	KEY_COLUMN_4					= PinLabels.E_10;

			/// <summary>
			/// No layout case reassigns the direction keys, KEY_ENTER or KEY_POWER, so they keep
			/// these values on every board.
			/// </summary>
			public static Cpu.Pin	KEY_UP							= PinLabels.G_10;
			public static Cpu.Pin	KEY_DOWN						= PinLabels.D_6;
			public static Cpu.Pin	KEY_LEFT						= PinLabels.G_3;
			public static Cpu.Pin	KEY_RIGHT						= PinLabels.G_11;

			public static Cpu.Pin	KEY_ENTER						= PinLabels.C_1;
			public static Cpu.Pin	KEY_POWER						= PinLabels.E_5;
			
			/// <summary>
			/// Set by ToggleUBLB and by the legacy 7, 1 and 0 branches of SetLayout(); each call
			/// replaces the stored reference with a newly opened port.
			/// </summary>
			private OutputPort oldUB;
			private OutputPort oldLB;


			/// <summary>
			/// Written only by SetLayout(LayoutVersion); Shutter reads it to choose its drive
			/// sequence.
			/// </summary>
			public static LayoutVersion Layout = LayoutVersion.Unknown;

			/// <summary>
			/// Drives GPIO_Pin8 from high to low and GPIO_Pin9 from low to high, because each port
			/// is opened at one level and then written the opposite one.
			/// </summary>
			public void ToggleUBLB()
			{
				oldUB = new OutputPort(Cpu.Pin.GPIO_Pin8, true);
				oldUB.Write(false);
				oldLB = new OutputPort(Cpu.Pin.GPIO_Pin9, false);
				oldLB.Write(true);
			}

			
			/// <summary>
			/// PCB.SetVersion() runs first. A V_MAR_2020 result sets BoardVersion to 10 and layout
			/// SEP_2016 and keeps PCBVersion unchanged. Any other result falls back to the legacy
			/// ID, which overwrites PCBVersion and is copied into BoardVersion; for example, ID 6
			/// gives V_MAR_2015, BoardVersion 6 and layout MAR_2015. An ID other than 0, 1, 2, 3,
			/// 4, 6, 7, 9, 12 or 13 matches no branch, so the layout and the versions are left as
			/// they were.
			/// </summary>
			public void SetLayout()
			{
			    PCB pcb = new PCB();
				
				pcb.SetVersion();
				
				if (PCB.PCBVersion == PCB.Version.V_MAR_2020)
				{
					Environment.BoardVersion = 10;
					// Here the legacy ID only decides the F750 flag and title; BoardVersion stays
					// 10 and the layout is fixed regardless of its value.
					pcb.SetLegacyVersion();

					if (pcb.LegacyPCBVersion == 4)
					{
						Environment.IsF750 = (pcb.LegacyPCBVersion >> 7) == 1;
						if (!Environment.IsF750)
							Environment.InstrumentTitle = "F-751";
					}
						
					SetLayout(MCU.Pins.LayoutVersion.SEP_2016);
				}
				else
				{
					pcb.SetLegacyVersion();
					
					if (pcb.LegacyPCBVersion == 13 || pcb.LegacyPCBVersion == 9 || pcb.LegacyPCBVersion == 12 || pcb.LegacyPCBVersion == 4)
					{
						// IDs 13 and 4 force IsF750 to true; IDs 9 and 12 take it from whether the
						// ID shifted right by 7 equals 1.
						if (pcb.LegacyPCBVersion == 13 || pcb.LegacyPCBVersion == 4)
							Environment.IsF750 = true;
						else
							Environment.IsF750 = (pcb.LegacyPCBVersion >> 7) == 1;
						
						// InstrumentTitle is overwritten only on non-F750 boards; otherwise it
						// keeps whatever Environment already holds.
						if (!Environment.IsF750)
							Environment.InstrumentTitle = "F-751";
						
						// Legacy boards are mapped onto PCB.Version values, so later PCBVersion
						// checks see the mapped version rather than the raw ID.
						PCB.PCBVersion = PCB.Version.V_SEP_2016;
						Environment.BoardVersion = pcb.LegacyPCBVersion;
						SetLayout(LayoutVersion.SEP_2016);
					}
					else if (pcb.LegacyPCBVersion == 6 || pcb.LegacyPCBVersion == 3 || pcb.LegacyPCBVersion == 2)
					{
						PCB.PCBVersion = PCB.Version.V_MAR_2015;
						Environment.BoardVersion = pcb.LegacyPCBVersion;
						SetLayout(LayoutVersion.MAR_2015);
					}
					else if (pcb.LegacyPCBVersion == 7)
					{
						// Same pin sequence as ToggleUBLB, run before the JAN_2014 layout is
						// applied.
						oldUB = new OutputPort(Cpu.Pin.GPIO_Pin8, true);
						oldUB.Write(false);
						oldLB = new OutputPort(Cpu.Pin.GPIO_Pin9, false);
						oldLB.Write(true);
						PCB.PCBVersion = PCB.Version.V_JAN_2014;
						Environment.BoardVersion = pcb.LegacyPCBVersion;
						SetLayout(LayoutVersion.JAN_2014);
					}
					else if (pcb.LegacyPCBVersion == 1 || pcb.LegacyPCBVersion == 0)
					{
						// IDs 1 and 0 map to DEC_2014; no branch in this method ever selects
						// DEC_2013.
						oldUB = new OutputPort(Cpu.Pin.GPIO_Pin8, true);
						oldUB.Write(false);
						oldLB = new OutputPort(Cpu.Pin.GPIO_Pin9, false);
						oldLB.Write(true);
						PCB.PCBVersion = PCB.Version.V_DEC_2014;
						Environment.BoardVersion = pcb.LegacyPCBVersion;
						SetLayout(LayoutVersion.DEC_2014);
					}
				}
			}
			
			/// <summary>
			/// Records the layout, then overwrites only the pins named in its case. A field the
			/// case skips keeps its current value: the PinLabels default on the first call, or
			/// whatever an earlier call wrote. For example, SEP_2016 leaves POWER_STATE at B_14
			/// (30) and SPECTROMETER_CHIP_SELECT at B_1 (17). Ports already opened on the old pin
			/// numbers are not touched.
			/// </summary>
			public void SetLayout(LayoutVersion aLayout)
			{
				Layout = aLayout;

				switch (aLayout)
				{
					case LayoutVersion.SEP_2016:					
						// 67 is E_3 in the PinLabels numbering; SEP_2016 is the only case that
						// moves this pin.
						GPS_RESET_ESP_RESET				= (Cpu.Pin)67;
						FLASH_CS						= (Cpu.Pin)2;
						BEEPER_STATE					= (Cpu.Pin)28;
						
						SPECTROMETER_BUSY				= (Cpu.Pin)18;
						SPECTROMETER_EOS				= (Cpu.Pin)15;
						SPECTROMETER_UPSTART			= (Cpu.Pin)14;
						
						DISPLAY_CHIP_SELECT				= (Cpu.Pin)38;
						DISPLAY_ON						= (Cpu.Pin)9;
						SD_DETECT						= (Cpu.Pin)89;
						KEY_PRESSED						= (Cpu.Pin)102;
						LAMP_STATE						= (Cpu.Pin)103;
						SHUTTER_STATE					= (Cpu.Pin)60;
						SHUTTER_DIRECTION				= (Cpu.Pin)59;
						
						// SEP_2016 has no key matrix: rows and columns get Cpu.Pin.GPIO_NONE, so a
						// consumer can tell from the pin value that the matrix is absent.
						KEY_ROW_1						= Cpu.Pin.GPIO_NONE;
						KEY_ROW_2						= Cpu.Pin.GPIO_NONE;
						KEY_COLUMN_1					= Cpu.Pin.GPIO_NONE;
						KEY_COLUMN_2					= Cpu.Pin.GPIO_NONE;
						KEY_COLUMN_3					= Cpu.Pin.GPIO_NONE;
						KEY_COLUMN_4					= Cpu.Pin.GPIO_NONE;


						break;
					case LayoutVersion.MAR_2015:
						FLASH_CS						= (Cpu.Pin)2;
						BEEPER_STATE					= (Cpu.Pin)28;

						POWER_STATE						= (Cpu.Pin)30;
						
						SPECTROMETER_CHIP_SELECT		= (Cpu.Pin)17;
						SPECTROMETER_BUSY				= (Cpu.Pin)35;

						DISPLAY_CHIP_SELECT				= (Cpu.Pin)38;
						// MAR_2015 differs from DEC_2014 only in DISPLAY_ON, which is 9 here and
						// 65 there.
						DISPLAY_ON						= (Cpu.Pin)9;
						ANALOG_POWER_STATE				= (Cpu.Pin)45;
						SD_DETECT						= (Cpu.Pin) 89;
						KEY_PRESSED						= (Cpu.Pin) 102;
						LAMP_STATE						= (Cpu.Pin) 103;
						SHUTTER_STATE					= (Cpu.Pin) 104;
						
						KEY_ROW_1						= (Cpu.Pin)33;
						KEY_ROW_2						= (Cpu.Pin)34;						
						KEY_COLUMN_1					= (Cpu.Pin) 108;
						KEY_COLUMN_2					= (Cpu.Pin) 107;
						KEY_COLUMN_3					= (Cpu.Pin) 106;
						KEY_COLUMN_4					= (Cpu.Pin) 105;

						break;
					case LayoutVersion.DEC_2014:
						FLASH_CS						= (Cpu.Pin)2;
						BEEPER_STATE					= (Cpu.Pin)28;

						POWER_STATE						= (Cpu.Pin)30;

						SPECTROMETER_CHIP_SELECT		= (Cpu.Pin)17;
						SPECTROMETER_BUSY				= (Cpu.Pin)35;

						DISPLAY_CHIP_SELECT				= (Cpu.Pin)38;
						DISPLAY_ON						= (Cpu.Pin)65;
						ANALOG_POWER_STATE				= (Cpu.Pin)45;
						SD_DETECT						= (Cpu.Pin) 89;
						KEY_PRESSED						= (Cpu.Pin) 102;
						LAMP_STATE						= (Cpu.Pin) 103;
						SHUTTER_STATE					= (Cpu.Pin) 104;
						
						KEY_ROW_1						= (Cpu.Pin)33;
						KEY_ROW_2						= (Cpu.Pin)34;						
						KEY_COLUMN_1					= (Cpu.Pin) 108;
						KEY_COLUMN_2					= (Cpu.Pin) 107;
						KEY_COLUMN_3					= (Cpu.Pin) 106;
						KEY_COLUMN_4					= (Cpu.Pin) 105;

						break;
					case LayoutVersion.JAN_2014:
						FLASH_CS						= (Cpu.Pin)2;
						BEEPER_STATE					= (Cpu.Pin)28;

						POWER_STATE						= (Cpu.Pin)30;

						SPECTROMETER_CHIP_SELECT		= (Cpu.Pin)17;
						SPECTROMETER_BUSY				= (Cpu.Pin)35;

						DISPLAY_CHIP_SELECT				= (Cpu.Pin)38;
						DISPLAY_ON						= (Cpu.Pin)65;
						ANALOG_POWER_STATE				= (Cpu.Pin)45;
						SD_DETECT						= (Cpu.Pin) 89;
						KEY_PRESSED						= (Cpu.Pin) 102;
						LAMP_STATE						= (Cpu.Pin) 103;
						SHUTTER_STATE					= (Cpu.Pin) 104;
						
						KEY_ROW_1						= (Cpu.Pin)33;
						KEY_ROW_2						= (Cpu.Pin)34;						
						KEY_COLUMN_1					= (Cpu.Pin) 108;
						KEY_COLUMN_2					= (Cpu.Pin) 107;
						KEY_COLUMN_3					= (Cpu.Pin) 106;
						// JAN_2014 differs from DEC_2014 only here: KEY_COLUMN_4 is 54 (D_6)
						// instead of 105.
						KEY_COLUMN_4					= (Cpu.Pin)54;
						
						break;				
					case LayoutVersion.DEC_2013:
						// Every value written in this case equals that field's initializer, so it
						// restores those defaults after another layout has been applied. FLASH_CS
						// is not written and keeps its current value.
						BEEPER_STATE					= (Cpu.Pin)28;
						POWER_STATE						= (Cpu.Pin)30;
						SPECTROMETER_CHIP_SELECT		= (Cpu.Pin)17;
						SPECTROMETER_BUSY				= (Cpu.Pin)35;
						DISPLAY_CHIP_SELECT				= (Cpu.Pin)38;
						DISPLAY_ON						= (Cpu.Pin)40;
						ANALOG_POWER_STATE				= (Cpu.Pin)45;
						SD_DETECT						= (Cpu.Pin)51;
						KEY_PRESSED						= (Cpu.Pin)61;
						LAMP_STATE						= (Cpu.Pin)62;
						SHUTTER_STATE					= (Cpu.Pin)63;
						
						KEY_ROW_1						= (Cpu.Pin)33;
						KEY_ROW_2						= (Cpu.Pin)34;						
						KEY_COLUMN_1					= (Cpu.Pin)71;
						KEY_COLUMN_2					= (Cpu.Pin)72;
						KEY_COLUMN_3					= (Cpu.Pin)73;
						KEY_COLUMN_4					= (Cpu.Pin)74;
						
						break;
						
				}
			}
		}

		/// <summary>
		/// Each label's number is 16 times the port letter's position (A as 0) plus the bit; for
		/// example, B_7 is 16 + 7 = 23 and G_15 is 6 × 16 + 15 = 111.
		/// </summary>
		public static class PinLabels
		{
			public const Cpu.Pin NOT_CONNECTED		= unchecked((Cpu.Pin)(-1));
			public const Cpu.Pin A_2				= (Cpu.Pin)(2);
			public const Cpu.Pin A_3				= (Cpu.Pin)(3);
			public const Cpu.Pin A_9				= (Cpu.Pin)(9);
			public const Cpu.Pin A_14				= (Cpu.Pin)(14);
			public const Cpu.Pin A_15				= (Cpu.Pin)(15);
			public const Cpu.Pin B_0				= (Cpu.Pin)(16);
			public const Cpu.Pin B_1				= (Cpu.Pin)(17);
			public const Cpu.Pin B_2				= (Cpu.Pin)(18);
			public const Cpu.Pin B_7				= (Cpu.Pin)(23);
			public const Cpu.Pin B_10				= (Cpu.Pin)(26);
			public const Cpu.Pin B_12				= (Cpu.Pin)(28);
			public const Cpu.Pin B_14				= (Cpu.Pin)(30);
			public const Cpu.Pin C_1				= (Cpu.Pin)(33);
			public const Cpu.Pin C_2				= (Cpu.Pin)(34);
			public const Cpu.Pin C_3				= (Cpu.Pin)(35);
			public const Cpu.Pin C_6				= (Cpu.Pin)(38);
			public const Cpu.Pin C_8				= (Cpu.Pin)(40);
			public const Cpu.Pin C_13				= (Cpu.Pin)(45);
			public const Cpu.Pin C_15				= (Cpu.Pin)(47);
			public const Cpu.Pin D_3				= (Cpu.Pin)(51);
			public const Cpu.Pin D_6				= (Cpu.Pin)(54);
			public const Cpu.Pin D_7				= (Cpu.Pin)(55);
			public const Cpu.Pin D_11				= (Cpu.Pin)(59);
			public const Cpu.Pin D_12				= (Cpu.Pin)(60);
			public const Cpu.Pin D_13				= (Cpu.Pin)(61);
			public const Cpu.Pin D_14				= (Cpu.Pin)(62);
			public const Cpu.Pin D_15				= (Cpu.Pin)(63);
			public const Cpu.Pin E_0				= (Cpu.Pin)(64);
			public const Cpu.Pin E_1				= (Cpu.Pin)(65);
			public const Cpu.Pin E_2				= (Cpu.Pin)(66);
			public const Cpu.Pin E_3				= (Cpu.Pin)(67);
			public const Cpu.Pin E_4				= (Cpu.Pin)(68);
			public const Cpu.Pin E_5				= (Cpu.Pin)(69);
			public const Cpu.Pin E_6				= (Cpu.Pin)(70);
			public const Cpu.Pin E_7				= (Cpu.Pin)(71);
			public const Cpu.Pin E_8				= (Cpu.Pin)(72);
			public const Cpu.Pin E_9				= (Cpu.Pin)(73);
			public const Cpu.Pin E_10				= (Cpu.Pin)(74);
			public const Cpu.Pin F_5				= (Cpu.Pin)(85);
			public const Cpu.Pin F_6				= (Cpu.Pin)(86);
			public const Cpu.Pin F_9				= (Cpu.Pin)(89);
			public const Cpu.Pin F_10				= (Cpu.Pin)(90);
			public const Cpu.Pin G_3				= (Cpu.Pin)(99);
			public const Cpu.Pin G_6				= (Cpu.Pin)(102);
			public const Cpu.Pin G_7				= (Cpu.Pin)(103);
			public const Cpu.Pin G_8				= (Cpu.Pin)(104);
			public const Cpu.Pin G_9				= (Cpu.Pin)(105);
			public const Cpu.Pin G_10				= (Cpu.Pin)(106);
			public const Cpu.Pin G_11				= (Cpu.Pin)(107);
			public const Cpu.Pin G_12				= (Cpu.Pin)(108);
			public const Cpu.Pin G_15				= (Cpu.Pin)(111);

		}
	}
}
