/*
 * Detects the board revision. SetVersion writes a one-hot byte to address 0x4C over a software I2C
 * bus for each of eight bits and samples the board ID pin after each write. Any exception leaves
 * PCBVersion as Unknown. SetLegacyVersion uses the shared Environment.SPI bus for a four-byte
 * exchange and stores LegacyPCBVersion.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using Microsoft.SPOT.Hardware;
using GHI.OSHW.Hardware;

namespace Core.Hardware
{
	public class PCB
	{
		public enum Version
		{
			Unknown = -1,
			V_MAR_2020 = 10,
			BK_11 = 11,
			V_SEP_2016 = 8,
			V_MAR_2015 = 6,
			V_JAN_2014 = 7,
			V_DEC_2014 = 1
		}

		public static Version PCBVersion = Version.Unknown;
		private int bytesRead;
		private int bytesWritten;

		private byte[] WriteBuffer = new byte[] { 0x02 };
		/// <summary>
		/// This buffer has zero length, so each I2C transfer only writes.
		/// </summary>
		private byte[] ReadBuffer = new byte[0];

		public int LegacyPCBVersion = -1;

		public void SetVersion()
		{
			PCBVersion = Version.Unknown;

			Cpu.Pin ledSda = (Cpu.Pin)24;
			Cpu.Pin ledScl = (Cpu.Pin)25;

			try
			{
				InputPort idPort = new InputPort(MCU.Pins.BOARD_ID_PIN_BIT_1, true, Port.ResistorMode.Disabled);
				byte verVal = 0;
				// Bit i of verVal is set when the ID pin reads high after writing 1 << i. A pin
				// that is high only after 0x02 and 0x04 gives 6, the one value mapped, to
				// V_MAR_2020; any other value stays Unknown.
				for (byte i = 0; i < 8; i++)
				{
					WriteBuffer[0] = (byte)(1 << i);
					SoftwareI2CBus.DirectI2CWriteRead(ledSda, ledScl, 300, 0x4C, WriteBuffer, 0, WriteBuffer.Length, ReadBuffer, 0, ReadBuffer.Length, out bytesWritten, out bytesRead);

					if (idPort.Read())
						verVal += (byte)(1 << i);
				}
				if (verVal == 6)
				{
					PCBVersion = Version.V_MAR_2020;
				}
				idPort.Dispose();
				idPort = null;
			}
			catch
			{
			}
		}

		public void SetLegacyVersion()
		{
			SPI.Configuration cfg = new SPI.Configuration(
				Cpu.Pin.GPIO_NONE,   /* Chip Select */
				true,                /* Chip Select Active State */
				0,                   /* Peripheral Chip Select Setup Time */
				0,                   /* Peripheral Chip Select Hold Time */
				false,                /* Clock Idle State */
				true,                /* Clock Edge */
				76,                  /* SPI Serial Clock (KHz) */
				SPI.SPI_module.SPI1, /* Chip Pin SPI Device Peripheral SPI1 */
				Cpu.Pin.GPIO_NONE,   /* Busy Pin */
				false,                /* Busy Pin Active State */
				0,
				0
				);


			// The SPI object is shared through Environment and created on first use; after that it
			// receives this configuration when its current one differs.
			if (Environment.SPI == null)
			{
				Environment.SPI = new SPI(cfg);
			}
			else if (Environment.SPI.Config != cfg)
			{
				Environment.SPI.Config = cfg;
			}
			
			byte[] ctrlIn = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
			byte[] ctrlOut;
			int Value;
			ctrlOut = new byte[] { 0x00, 0x00, 0x00, 0x00};

			Environment.SPI.WriteRead(ctrlIn, ctrlOut);

			Value = 0;
			Value = ctrlIn[0];
			Value += ctrlIn[1] << 1;
			Value += ctrlIn[2] << 2;
			Value += ctrlIn[3] << 3;
			LegacyPCBVersion = Value;
		}
	}
}
