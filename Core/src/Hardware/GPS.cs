/*
 * Keeps a static snapshot of GPS state: position, fix, satellite count and optionally the system
 * clock, all taken from NMEA text on a serial port. Init must run first to create the boot, reset
 * and power pins, since TurnOnSequence uses them without checks. UpdateStatus picks 9600 or 4800
 * baud from the boot pin, opens the shared port and calls ReadGPS. ReadGPS parses GGA and, when
 * SyncSystemClock is set, RMC sentences into the static fields and sets readSuccess.
 * TurnOnSequence loops on that flag.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;

using Microsoft.SPOT.Hardware;
using Microsoft.SPOT;
using System.Text;

namespace Core.Hardware
{
	public class GPS
	{
		/// <summary>
		/// When true, ReadGPS also parses RMC sentences and may set the local clock.
		/// </summary>
		public static bool SyncSystemClock = false;
		/// <summary>
		/// Cleared by the settings so that the next fix sets the clock again.
		/// </summary>
		public static bool UpdatedTimeRecently = false;
		/// <summary>
		/// Hours added to the GPS time before it is compared with the system clock.
		/// </summary>
		public static float TimeZoneOffset = -8;
		public static bool Enabled = false;

		public static InputPort gpsBootPin = null;
		public static OutputPort gpsReset = null;
		public static OutputPort gpsOnSwitch = null;

		#region Latest NMEA Data
		
		/// <summary>
		/// Set from DateTime.Now ticks when a GGA sentence is parsed or PSRF text is seen, except
		/// for PSRF150.
		/// </summary>
		public static long LastUpdated = 0;
		public static bool Fix = false;
		public static int Satellites = 0;
		/// <summary>
		/// Updated only while Fix is true, so they keep the last good position after the fix is
		/// lost.
		/// </summary>
		public static float LastFixLongitude = 0;
		public static float LastFixLatitude = 0;
		public static float Longitude = 0;
		public static float Latitude = 0;
		public static byte FixQuality = 0;
		public static string COMPORT = "COM4";

		#endregion

		/// <summary>
		/// Shared by TurnOnSequence, UpdateStatus, Send and ReadGPS; each open replaces it with a
		/// new port.
		/// </summary>
		private static SerialPort serialPort;

		/// <summary>
		/// Holds the reset pin low for 200 ms; it needs Init to have run first.
		/// </summary>
		private static void Reset()
		{
			gpsReset.Write(false);
			Thread.Sleep(200);
			gpsReset.Write(true);
		}

		/// <summary>
		/// Added to the 700 ms power-on wait, giving 1200 ms per attempt.
		/// </summary>
		private static int extraNewBoard750Delay = 500;

		public static void TurnOnSequence()
		{
			Reset();
			Thread.Sleep(200);
			int try_counter = 0;

			// With the boot pin high, this branch only pulses the on switch high for about 210 ms
			// and never checks for a read.
			if (gpsBootPin.Read())
			{
				//Is ON
				gpsOnSwitch.Write(false);
				Thread.Sleep(10);
				gpsOnSwitch.Write(true);
				Thread.Sleep(210);
				gpsOnSwitch.Write(false);
			}
			else
			{
				// Repeats until ReadGPS sets readSuccess. Each pass drives CPU pins 0 and 1 high
				// during the power-on wait, then releases them.
				while (true) //Is presumably OFF
				{
					OutputPort rxd = new OutputPort((Microsoft.SPOT.Hardware.Cpu.Pin)0, true);
					OutputPort txd = new OutputPort((Microsoft.SPOT.Hardware.Cpu.Pin)1, true);
					Thread.Sleep(10);
					gpsOnSwitch.Write(true);
					Thread.Sleep(700);
					Thread.Sleep(extraNewBoard750Delay);
					rxd.Dispose();
					txd.Dispose();

					//Try different baud rates...
					if (try_counter > 3)
					{
						// From the fifth pass on, the same sentence is sent five times at 38400,
						// 57600, 115200 and then 9600 baud, so a module at any of those rates
						// receives it.
						serialPort = new SerialPort(COMPORT, 38400, Parity.None, 8, StopBits.One);
						serialPort.Handshake = Handshake.None;
						serialPort.Open();
						serialPort.DiscardInBuffer();
						serialPort.DiscardOutBuffer();

						string data = "$PSRF100,1,4800,8,1,0*0E\r\n";
						Thread.Sleep(200);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Thread.Sleep(200);
						serialPort.Close();


						serialPort = new SerialPort(COMPORT, 57600, Parity.None, 8, StopBits.One);
						serialPort.Handshake = Handshake.None;
						serialPort.Open();
						serialPort.DiscardInBuffer();
						serialPort.DiscardOutBuffer();
						Thread.Sleep(200);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Thread.Sleep(200);
						serialPort.Close();


						serialPort = new SerialPort(COMPORT, 115200, Parity.None, 8, StopBits.One);
						serialPort.Handshake = Handshake.None;
						serialPort.Open();
						serialPort.DiscardInBuffer();
						serialPort.DiscardOutBuffer();
						Thread.Sleep(200);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Thread.Sleep(200);
						serialPort.Close();

						serialPort = new SerialPort(COMPORT, 9600, Parity.None, 8, StopBits.One);
						serialPort.Handshake = Handshake.None;
						serialPort.Open();
						serialPort.DiscardInBuffer();
						serialPort.DiscardOutBuffer();
						Thread.Sleep(200);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Send(data);
						Thread.Sleep(200);
						serialPort.Close();
					}

					try_counter++;

					// Reads at 9600 or 4800 baud depending on the boot pin; the loop breaks only
					// if ReadGPS reported success.
					UpdateStatus(true);
					if (readSuccess) break;

					// The port may already be closed or null here, so any exception is ignored.
					try
					{
						serialPort.Close();
						serialPort = null;
					}
					catch
					{
					}

					TurnOff();
					Thread.Sleep(1000);

					// The Esp32 is deinitialised only on boards of version 5 or later, or on
					// boards that are not the F750.
					if (Environment.BoardVersion >= 5 || !Environment.IsF750)
					{
						var esp = new Esp32();
						esp.Deinit();
						esp = null;
					}
					// Init keeps the pin ports that already exist, so this only restores missing
					// ones.
					Init();
				}
			}
		}

		/// <summary>
		/// Exceptions are ignored, so calling this before Init does nothing rather than throwing.
		/// </summary>
		public static void TurnOff()
		{
			try
			{

				if (!gpsBootPin.Read())
				{
					gpsOnSwitch.Write(true);
				}
				Reset();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Each port is created only if it is null, so repeated calls are harmless.
		/// </summary>
		public static void Init()
		{
			if (gpsBootPin == null)
			{
				gpsBootPin = new InputPort(MCU.Pins.GPS_BOOT_PIN, false, Port.ResistorMode.Disabled);
			}
			if (gpsReset == null)
			{
				gpsReset = new OutputPort(MCU.Pins.GPS_RESET_ESP_RESET, true);
			}
			if (gpsOnSwitch == null)
			{
				gpsOnSwitch = new OutputPort(MCU.Pins.GPS_ON, false);
			}

		}

		public static bool updatingStatus = false;
		private static Thread updateStatus = null;

		/// <summary>
		/// The flag is set before the thread starts, so a caller polling updatingStatus sees true
		/// at once; UpdateStatus() clears it when the read ends.
		/// </summary>
		public static void UpdateStatusAsync()
		{
			updatingStatus = true;
			updateStatus = new Thread(UpdateStatus);
			updateStatus.Priority = ThreadPriority.Lowest;
			updateStatus.Start();
		}

		public static void UpdateStatus()
        {
			UpdateStatus(true);
			updatingStatus = false;
        }

		/// <summary>
		/// Does nothing unless Enabled is set. A high boot pin selects 9600 baud, a low one 4800.
		/// With aClear, pending input and stringBuffer are discarded so that only fresh sentences
		/// are parsed. Errors are ignored.
		/// </summary>
		public static void UpdateStatus(bool aClear)
		{
			try
			{

				if (!Enabled) return;

				Watchdog.Reset();

				if (gpsBootPin.Read())
				{
					serialPort = new SerialPort(COMPORT, 9600, Parity.None, 8, StopBits.One);
				}
				else
				{
					serialPort = new SerialPort(COMPORT, 4800, Parity.None, 8, StopBits.One);
				}

				serialPort.Handshake = Handshake.None;
				serialPort.Open();
				if (aClear)
				{
					serialPort.DiscardInBuffer();
					stringBuffer = "";
				}

				ReadGPS();

				serialPort.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Converts ddmm.mmmm (or dddmm.mmmm) to signed degrees. For example, "4916.45" with "N"
		/// gives 49 + 16.45 / 60 ≈ 49.2742, and "12311.12" with "W" gives −123.1853. Null, blank,
		/// dotless or unparsable input returns 0.
		/// </summary>
		public static float NMEADegreesMinutesToFloat(string aValue, string aPrefix)
		{
			float nCalcAngle = 0;
			try
			{
				if (aValue != null && aValue.Trim() != "")
				{
					int pos_dot = aValue.IndexOf(".");
					if (pos_dot > -1)
					{
						nCalcAngle = (float)double.Parse(aValue.Substring(0, pos_dot - 2)) +
									(float)(double.Parse(aValue.Substring(pos_dot - 2)) / 60.0);

						if (aPrefix == "W" || aPrefix == "S")
						{
							nCalcAngle *= (-1);
						}
					}
				}
			}
			catch
			{
			}

			return nCalcAngle;
		}

		/// <summary>
		/// Needs an open serialPort.
		/// </summary>
		public static void Send(string data)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			serialPort.Write(bytes, 0, bytes.Length);
		}
				
		/// <summary>
		/// stringBuffer is trimmed to the newest maxBufferSize characters. Timeout is in
		/// milliseconds.
		/// </summary>
		static int maxBufferSize = 1024;
		static string stringBuffer = "";
		static byte[] byteBuffer = new byte[1024];
		static ushort Timeout = 5000;
		static bool readSuccess = false;

		public static DateTime GPSTime = DateTime.MinValue;

		/// <summary>
		/// Polls every 100 ms until 5000 ms have passed or 100 iterations are done, whichever comes
		/// first. Hitting the iteration limit also counts as success.
		/// </summary>
		private static void ReadGPS()
		{
			readSuccess = false;
			int i = 0;
			int GPStimeout = 100;
			bool parsed_rmc = false;
			long now = DateTime.Now.Ticks;

			if (serialPort == null)
			{
				readSuccess = false;
				return;
			}

			try
			{

				bool parsed_gga = false;

				while ((DateTime.Now.Ticks - now) / TimeSpan.TicksPerMillisecond < Timeout)
				{
					i++;
					if (i >= GPStimeout)
					{
						readSuccess = true;

						break;
					}


					// Nothing is read until at least 256 bytes are waiting; all waiting bytes are
					// then read at once.
					if (serialPort.BytesToRead >= 256)
					{

						//Get number of available bytes in buffer
						int nBytesRead = serialPort.BytesToRead;

						//Read buffer into serial buffer
						serialPort.Read(byteBuffer, 0, nBytesRead);

						//Convert the serial buffer into a temp string
						string tempString = new string(Core.Utils.BitUtils.Bytes2Chars(byteBuffer, 0, nBytesRead));
						Debug.Print(tempString);

						//Add the temp string to the class level nmea string buffer
						stringBuffer += tempString;

						// Any PSRF text counts as a response, but only a non-150 reply updates
						// LastUpdated.
						if (stringBuffer.IndexOf("PSRF150") > -1)
                        {
							readSuccess = true;
                        }
						else if (stringBuffer.IndexOf("PSRF") > -1)
                        {
							readSuccess = true;
							LastUpdated = DateTime.Now.Ticks;
						}

						// A slice that still contains "$" spans more than one sentence and is
						// skipped.
						string gga_data = Core.Utils.StringUtils.Between(stringBuffer, "$GPGGA", "\r\n");

						try
						{
							if (gga_data.Length > 0 && gga_data.IndexOf("$") == -1) // Found NMEA data
							{
								readSuccess = true;

								string[] arrData;
								arrData = gga_data.Split(',');

								if (arrData.Length >= 7)
								{
									// The text starts with the comma after "$GPGGA", so index 1 is
									// the time and index 7 the satellite count. The "0" prefix
									// turns an empty field into 0.
									Satellites = int.Parse("0" + arrData[7]);
									// GGA fields 2 to 5 hold latitude and its hemisphere, then
									// longitude and its hemisphere.
									Latitude = NMEADegreesMinutesToFloat(arrData[2], arrData[3]);
									Longitude = NMEADegreesMinutesToFloat(arrData[4], arrData[5]);
									Fix = arrData[6] != "0";   // 0 = no fix, 1 = fix, 2 = differential fix
									if (Satellites == 0)
									{
										Fix = false;
									}
									FixQuality = (byte)double.Parse("0" + arrData[6]);
									LastUpdated = DateTime.Now.Ticks;
									if (Fix)
									{
										LastFixLatitude = Latitude;
										LastFixLongitude = Longitude;
									}
									parsed_gga = true;
								}
							}
						}
						catch
						{
							Debug.Print("Error parsing GGA");
						}

						// RMC fields after the split are 1 hhmmss, 2 status ("A" means valid) and
						// 9 ddmmyy, with 2000 added to the year.
						if (SyncSystemClock)
						{
							try
							{
								string rmc_data = Core.Utils.StringUtils.Between(stringBuffer, "$GPRMC", "\r\n");

								if (rmc_data.Length > 0 && rmc_data.IndexOf("$") == -1) // Found NMEA data
								{
									readSuccess = true;

									parsed_rmc = true;

									string[] arrData;
									arrData = rmc_data.Split(',');

									if (arrData.Length >= 9 && arrData[2] == "A")
									{
										string datestamp = arrData[9];
										try
										{
											int day = int.Parse(datestamp.Substring(0, 2));
											int month = int.Parse(datestamp.Substring(2, 2));
											int year = 2000 + int.Parse(datestamp.Substring(4, 2));
											int hour = int.Parse(arrData[1].Substring(0, 2));
											int minute = int.Parse(arrData[1].Substring(2, 2));
											int seconds = int.Parse(arrData[1].Substring(4, 2));
											GPSTime = new DateTime(year, month, day, hour, minute, seconds);
											GPSTime = GPSTime.AddHours(TimeZoneOffset);
											// The clock is rewritten only when it is more than 10
											// s off; for example, 12:00:00 GPS time with offset −8
											// becomes 04:00:00.
											if ((long)Math.Abs((GPSTime.Ticks - DateTime.Now.Ticks)) / TimeSpan.TicksPerSecond > 10)
											{
												Microsoft.SPOT.Hardware.Utility.SetLocalTime(GPSTime);
											}
										}
										catch
										{
										}

									}
								}
							}
							catch
							{
								Debug.Print("Error parsing RMC");
							}
						}

						// For example, a buffer of 1300 characters gives d = 276, and the last
						// 1024 characters are kept.
						if (stringBuffer.Length > maxBufferSize)
						{
							int d = stringBuffer.Length - maxBufferSize;
							stringBuffer = stringBuffer.Substring(d, stringBuffer.Length - d);
						}

						// Stops early only when both GGA and RMC were parsed. Without
						// SyncSystemClock, parsed_rmc stays false and the loop runs until the
						// limit.
						if (parsed_gga)
						{
							if (parsed_rmc)
							{
								break;
							}
						}

					}
					Thread.Sleep(100);
				}
			}
			catch
			{
			}
		}
	}
}
