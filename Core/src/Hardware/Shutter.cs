/*
 * Drives the shutter through one or two output lines, with the sequence chosen by MCU.Pins.Layout.
 * On DEC_2014, MAR_2015 and SEP_2016, a move sets the direction line and then pulls the state line
 * low, and Stop ends the move by driving it high again. On other layouts, the state line's level
 * is written directly: high means open. Every public call runs Init first.
 */
using System;
using System.Threading;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Core.Hardware
{
	public static class Shutter
	{
		private static OutputPort IOPort;
		private static OutputPort CurrentDirection;
		
		public static bool IsOpen;

		static Shutter()
		{
		}

		/// <summary>
		/// Ports are opened once, from the pin fields current at the first call, and are never
		/// rebound, so the layout must be set beforehand.
		/// </summary>
		private static void Init()
		{
			if (IOPort == null)
				IOPort = new OutputPort(MCU.Pins.SHUTTER_STATE, false);
			
			if (MCU.Pins.Layout == MCU.Pins.LayoutVersion.DEC_2014 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.MAR_2015 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.SEP_2016)
			{
				if (CurrentDirection == null)
				{
					IOPort.Write(true);
					CurrentDirection = new OutputPort(MCU.Pins.SHUTTER_DIRECTION, false);
				}
			}
		}

		public static void Open()
		{		
			int iOpenFor = 63;
			int iWait = 50;
			
			Init();
			
			if (MCU.Pins.Layout == MCU.Pins.LayoutVersion.DEC_2014 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.MAR_2015 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.SEP_2016)
			{

				CurrentDirection.Write(true);
				Thread.Sleep(10);
				IOPort.Write(false);
				Thread.Sleep(iOpenFor);
				Stop();
				Thread.Sleep(iWait);
			}
			else
				IOPort.Write(true);
			Debug.GC(true);
			IsOpen = true;
		}

		/// <summary>
		/// Starts the close drive and returns without ending it; the state line stays low until
		/// Stop is called.
		/// </summary>
		public static void CloseAsync()
		{
			Init();

			if (MCU.Pins.Layout == MCU.Pins.LayoutVersion.DEC_2014 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.MAR_2015 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.SEP_2016)
			{
				CurrentDirection.Write(false);
				Thread.Sleep(10);
				IOPort.Write(false);
			}
			else
				IOPort.Write(false);
			IsOpen = false;
		}
		
		public static void Close()
		{		
			int iCloseFor = 63;
			int iWait = 50;
  			
			Init();
			
			if (MCU.Pins.Layout == MCU.Pins.LayoutVersion.DEC_2014 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.MAR_2015 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.SEP_2016)
			{

				CurrentDirection.Write(false);
				Thread.Sleep(10);
				IOPort.Write(false);
				Thread.Sleep(iCloseFor);
				Stop();
				Thread.Sleep(iWait);
				// These writes leave the lines as CloseAsync does, with direction low and state
				// low.
				CurrentDirection.Write(false);
				Thread.Sleep(10);
				IOPort.Write(false);
			}
			else
				IOPort.Write(false);
			Debug.GC(true);
			IsOpen = false;
		}

		public static void Stop()
		{
			Init();

			if (MCU.Pins.Layout == MCU.Pins.LayoutVersion.DEC_2014 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.MAR_2015 || MCU.Pins.Layout == MCU.Pins.LayoutVersion.SEP_2016)
				IOPort.Write(true);
			Debug.GC(true);
		}
	}
}
