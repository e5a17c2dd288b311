/*
 * Runs an ESP32 Wi-Fi module through AT commands on COM3. On power-cycles the module through the
 * GPS reset line and opens the port, so it must run before any command. ExecuteCommand is the
 * single request path: it clears the reply text, writes the command and polls the port itself
 * until OK, FAIL or ERROR arrives or time runs out. IsConnected and GetNetworks parse the text the
 * last command left in dataReadString, so that text holds only until the next command.
 */
using System;
using System.Collections;
using System.Text;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using System.Threading;
using Microsoft.SPOT.Hardware;
using System.Diagnostics;
using GHI.OSHW.Hardware;
using System.IO.Ports;
using Core.Utils;

namespace Core.Hardware
{
	public class Esp32
	{
		public enum CommandResponse : byte
		{
			ERROR,
			OK,
			FAIL
		}

		public static bool Enabled = false;
		public static string SSID = "";
		public static string NetworkKey = "";
		public static int DefaultTimeout = 15000;

		public SerialPort SerialPort;

		/// <summary>
		/// This chunk buffer is reused for every read, while dataReadString gathers the decoded
		/// reply of the current command.
		/// </summary>
		private byte[] dataReadBuffer = new byte[512];
		private string dataReadString = "";
		private bool isReading = false;

		/// <summary>
		/// A timeout also returns ERROR, because result starts as ERROR. The markers are checked in
		/// the order OK, FAIL, ERROR, so a buffer holding both OK and ERROR counts as OK.
		/// </summary>
		public CommandResponse ExecuteCommand(string aCommand)
		{
			CommandResponse result = CommandResponse.ERROR;
			long StartTime = System.DateTime.Now.Ticks;
			int defaultWatchdogTimeout = 3000;
			int maxTimeoutMS = 30000;

			Microsoft.SPOT.Debug.GC(true);

			ResetDataRead();

			Microsoft.SPOT.Debug.GC(true);

			byte[] data = System.Text.Encoding.UTF8.GetBytes(aCommand);
			SerialPort.Write(data, 0, data.Length);

			while (true)
			{
				if (this.SerialPort.BytesToRead > 0)
					this.SerialPort_DataReceived(null, null);

				if (dataReadString.IndexOf("OK\r\n") > -1)
				{
					result = CommandResponse.OK;
					break;
				}
				if (dataReadString.IndexOf("FAIL\r\n") > -1)
				{
					result = CommandResponse.FAIL;
					break;
				}
				if (dataReadString.IndexOf("ERROR\r\n") > -1)
				{
					result = CommandResponse.ERROR;
					break;
				}
				// After 30 s without a terminator the call ends. If bytes are still waiting, they
				// are read and the clock restarts, so a module that keeps sending extends the
				// wait.
				if (maxTimeoutMS != -1)
				{
					long milliseconds = (System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond;
					if (milliseconds > maxTimeoutMS)
					{
						if (this.SerialPort.BytesToRead > 0)
						{
							this.SerialPort_DataReceived(null, null);
							StartTime = System.DateTime.Now.Ticks;
						}
						else
							break;
					}
				}
				// Once 3 s have passed since the clock last started, the watchdog is reset on
				// every pass of this busy loop.
				if ((System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond > defaultWatchdogTimeout)
					Watchdog.Reset();
			}

			return result;
		}

		public bool On()
		{
			return On(115200, false);
		}

		public bool On(int aBaudRate, bool aFactoryReset)
		{
			bool result = false;
			OutputPort ESP_GPIO_0 = null;

			try
			{
				// The GPS is set up and switched off first, and its reset line then power-cycles
				// the module: high, low, high in 100 ms steps, then 1 s to boot.
				GPS.Init();
				GPS.TurnOff();

				// GPIO0 is held high through the reset; an ESP32 that sees GPIO0 low at reset
				// starts its serial download mode instead of its firmware.
				ESP_GPIO_0 = new OutputPort(MCU.Pins.WIFI_BOOT_ESP_GPIO_0, true);
				ESP_GPIO_0.Write(true);

				//Power cycle the device
				GPS.gpsReset.Write(true);
				Thread.Sleep(100);
				GPS.gpsReset.Write(false);
				Thread.Sleep(100);
				GPS.gpsReset.Write(true);

				Thread.Sleep(1000);

				// Any earlier port is flushed and closed before COM3 is reopened at the requested
				// baud rate.
				if (SerialPort != null)
				{
					SerialPort.DiscardInBuffer();
					SerialPort.DiscardOutBuffer();
					Thread.Sleep(100);
					SerialPort.Close();
				}

				SerialPort = new SerialPort("COM3", aBaudRate, Parity.None, 8, StopBits.One);
				SerialPort.Handshake = Handshake.None;
				SerialPort.Open();
				SerialPort.DiscardInBuffer();
				SerialPort.DiscardOutBuffer();

				if (aFactoryReset)
				{
					ExecuteCommand("AT\r\n");
					ExecuteCommand("AT+UART_DEF\r\n");
					ExecuteCommand("AT+RESTORE\r\n");
				}

				// Success depends only on this final AT reply; the results of the reset commands
				// are ignored.
				result = ExecuteCommand("AT\r\n") == CommandResponse.OK;
			}
			catch
			{
			}
			finally
			{
				// After a factory-reset attempt the port is closed and set to null even on
				// success, so On must run again before ExecuteCommand.
				if (aFactoryReset)
				{
					try
					{
						SerialPort.DiscardInBuffer();
						SerialPort.DiscardOutBuffer();
						SerialPort.Close();
					}
					finally
					{
						SerialPort = null;
					}
				}
				try
				{
					ESP_GPIO_0.Dispose();
				}
				finally
				{
					ESP_GPIO_0 = null;
				}
			}

			return result;
		}

		private void SerialPort_ErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
		{
		}

		private void ResetDataRead()
		{
			dataReadString = "";
		}

		private void SerialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
		{
			try
			{
				// The polling loops call this directly, and an overlapping call returns at once.
				// Each pass reads at most 512 bytes, decodes them as UTF-8 and appends the text.
				// Exceptions are dropped and the flag is cleared afterwards.
				if (isReading)
					return;

				isReading = true;

				if (SerialPort != null)
				{
					while (SerialPort.BytesToRead > 0)
					{
						int bytesRead = this.SerialPort.Read(dataReadBuffer, 0, System.Math.Min(SerialPort.BytesToRead, dataReadBuffer.Length));

						if (bytesRead > 0)
						{
							char[] chars = System.Text.Encoding.UTF8.GetChars(dataReadBuffer, 0, bytesRead);
							if (chars != null)
							{
								dataReadString += new string(chars);
							}
						}
					}
				}
			}
			catch { }

			isReading = false;
		}

		/// <summary>
		/// Tries each rate in this fixed order, power-cycling and resetting each time, and stops at
		/// the first rate where AT answers OK. A silent rate can cost 30 s per command sent.
		/// SerialPort is null on return.
		/// </summary>
		public bool FactoryReset()
		{
			if (On(57600, true))
				return true;
			if (On(115200, true))
				return true;
			if (On(38400, true))
				return true;
			if (On(14400, true))
				return true;
			if (On(19200, true))
				return true;
			if (On(9600, true))
				return true;
			if (On(2400, true))
				return true;
			return false;
		}

		/// <summary>
		/// Opens the module first if no port exists, so that there is one to close. Exceptions are
		/// ignored at each step, and the port ends as null.
		/// </summary>
		public void Deinit()
		{
			try
			{
				if (SerialPort == null)
					On();
			}
			catch { }

			try
			{
				SerialPort.DiscardInBuffer();
				SerialPort.DiscardOutBuffer();
				SerialPort.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
				SerialPort.ErrorReceived -= new SerialErrorReceivedEventHandler(SerialPort_ErrorReceived);
				Thread.Sleep(100);
			}
			catch { }

			try
			{
				SerialPort.Close();
			}
			catch { }

			SerialPort = null;
		}

		/// <summary>
		/// Uses On() at 115200 baud without a reset. The first command not answered OK stops the
		/// sequence and returns false. AT+CWMODE=1 selects station mode, and the AT+GMR reply is
		/// not read.
		/// </summary>
		public bool Init()
		{
			On();

			if (ExecuteCommand("AT\r\n") != CommandResponse.OK)
			{
				return false;
			}

			// Set TX power
			if (ExecuteCommand("AT+RFPOWER=82\r\n") != CommandResponse.OK)
				return false;

			if (ExecuteCommand("AT+RFVDD=3300\r\n") != CommandResponse.OK)
				return false;

			if (ExecuteCommand("AT+GMR\r\n") != CommandResponse.OK)
				return false;

			if (ExecuteCommand("AT+CWMODE=1\r\n") != CommandResponse.OK)
				return false;

			return true;
		}

		public bool DisconnectServer()
		{
			return ExecuteCommand("AT+CIPCLOSE\r\n") == CommandResponse.OK;
		}

		public bool ConnectServer(string aServer, string aPort, bool aUseSSL, int aKeepAliveSeconds)
		{
			return ConnectServer(aServer, int.Parse(aPort), aUseSSL, aKeepAliveSeconds);
		}

		public bool ConnectServer(string aServer, int aPort, bool aUseSSL, int aKeepAliveSeconds)
		{
			// For SSL the buffer size is set first, and no connection is tried if that fails.
			// ConnectServer("host", 443, true, 60) sends AT+CIPSTART="SSL","host",443,60.
			if (aUseSSL)
			{
				if (ExecuteCommand("AT+CIPSSLSIZE=4096\r\n") == CommandResponse.OK)
				{
					if (ExecuteCommand("AT+CIPSTART=\"SSL\",\"" + aServer + "\"," + aPort + "," + aKeepAliveSeconds + "\r\n") == CommandResponse.OK)
						return true;
				}
			}
			else
			{
				if (ExecuteCommand("AT+CIPSTART=\"TCP\",\"" + aServer + "\"," + aPort + "," + aKeepAliveSeconds + "\r\n") == CommandResponse.OK)
					return true;
			}

			return false;
		}

		public bool Connect(string aSSID, string aPassword)
		{
			return ExecuteCommand("AT+CWJAP=\"" + aSSID + "\",\"" + aPassword + "\"\r\n") == CommandResponse.OK;
		}

		public bool IsConnected(string aSSID)
		{
			if (ExecuteCommand("AT+CIFSR\r\n") == CommandResponse.OK)
			{
				// The SSID check reads this query's reply from dataReadString and passes when the
				// name appears anywhere in it.
				if (ExecuteCommand("AT+CWJAP_CUR?\r\n") == CommandResponse.OK)
				{
					if (dataReadString.IndexOf(aSSID) != -1)
						return true;
				}
			}

			return false;
		}

		public bool ConnectToDefaultNetwork()
		{
			string ssid = Esp32.SSID;
			string ntwrkKey = Esp32.NetworkKey;

			// Connect runs up to 11 times, because it is evaluated before i < 10, with 1 s pauses,
			// and its final result is not checked. IsConnected is then polled up to 21 times. True
			// comes back only if the check passes while i is 0, 1 or 2.
			int i = 0;
			try
			{
				// Connect
				for (i = 0; !Connect(ssid, ntwrkKey) && i < 10; i++)
				{
					Thread.Sleep(1000);
				}

				for (i = 0; !IsConnected(ssid) && i < 20; i++)
				{
					Thread.Sleep(1000);
				}

				if (i >= 3)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		public string[] GetNetworks()
		{
			if (ExecuteCommand("AT+CWLAPOPT=1,127\r\n") == CommandResponse.OK)
			{
				if (ExecuteCommand("AT+CWLAP\r\n") == CommandResponse.OK)
				{
					string raw = this.dataReadString;
					raw = StringUtils.Replace(raw, "\r\n", "\n");
					string[] results = raw.Split('\n');

					string parsed = "";
					string receivedStrength;

					for (int i = 0; i < results.Length; i++)
					{
						// A line such as +CWLAP:(3,"Lab",-61,...) must end in ')'. The third comma
						// field is taken as the signal and the first quoted text as the SSID,
						// giving "Lab (-61dB)". Lines with an empty SSID are skipped.
						if (results[i].IndexOf("+CWLAP:") > -1 && results[i].IndexOf(")") == results[i].Length - 1)
						{
							receivedStrength = results[i].Split(',')[2];


							int ssidStart = results[i].IndexOf('"') + 1;
							int ssidEnd = results[i].IndexOf('"', ssidStart);

							if(ssidEnd > ssidStart)
							{
								string ssidData = results[i].Substring(ssidStart, ssidEnd - ssidStart);
								if (ssidData.Length > 0)
								{
									if (parsed.Length > 0)
										parsed += "\n";
									parsed += ssidData + " (" + receivedStrength + "dB)";
								}
							}
						}
					}
					// Dropping blank entries turns an empty result into an empty array rather than
					// one empty string.
					string[] parsedResult = parsed.Split('\n');
					ArrayList list = new ArrayList();
					for (int i = 0; i < parsedResult.Length; i++)
					{
						if (parsedResult[i].Trim().Length > 0)
							list.Add(parsedResult[i]);
					}
					parsedResult = new string[list.Count];
					for (int i = 0; i < list.Count; i++)
					{
						parsedResult[i] = (string)list[i];
					}

					list = null;

					return parsedResult;
				}
			}
			return new string[] { };
		}

		public string WriteReadTCP(string aData, int aTimeoutMS)
		{
			long StartTime = System.DateTime.Now.Ticks;
			int defaultWatchdogTimeout = 3000;

			Microsoft.SPOT.Debug.GC(true);

			// The AT+CIPSEND length counts UTF-8 bytes, so the payload is encoded first. The reply
			// text is cleared only after the module accepts the send.
			byte[] buffer = System.Text.Encoding.UTF8.GetBytes(aData);
			if (ExecuteCommand("AT+CIPSEND=" + buffer.Length + "\r\n") != CommandResponse.OK)
				return "";
			ResetDataRead();

			Microsoft.SPOT.Debug.GC(true);

			SerialPort.Write(buffer, 0, buffer.Length);

			int responseTotalLengthBytes = 0;
			int responseEnd = 0;
			int dataStartIndex = 0;


			// Waits for the +IPD,<length>: header. With aTimeoutMS of -1 it waits without limit;
			// otherwise the clock restarts while bytes keep arriving.
			while (responseTotalLengthBytes == 0)
			{
				if (this.SerialPort.BytesToRead > 0)
					this.SerialPort_DataReceived(null, null);

				string payloadLength = Core.Utils.StringUtils.BetweenExact(dataReadString, "+IPD,", ":");

				if (payloadLength.Length > 0)
				{
					responseTotalLengthBytes = int.Parse(payloadLength);
					// responseEnd is the string length at which the payload is complete. For
					// example, with the header at offset 0 as "+IPD,12:", dataStartIndex is 7 and
					// responseEnd is 20. The +1 used in Substring skips the ':' character.
					dataStartIndex = dataReadString.IndexOf("+IPD," + payloadLength + ":") + 5 + payloadLength.Length;
					responseEnd = dataStartIndex + 1 + responseTotalLengthBytes;
					break;
				}

				if (aTimeoutMS != -1)
				{
					long milliseconds = (System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond;
					if (milliseconds > aTimeoutMS)
					{
						if (this.SerialPort.BytesToRead > 0)
						{
							this.SerialPort_DataReceived(null, null);
							StartTime = System.DateTime.Now.Ticks;
						}
						else
							break;
					}
				}

				if ((System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond > defaultWatchdogTimeout)
					Watchdog.Reset();
			}

			// No header before the timeout: nothing was received.
			if (responseEnd == 0)
				return "";

			// The clock is not restarted here, so with a timeout the payload must complete in the
			// time left over from the header wait; otherwise an empty string is returned.
			if (aTimeoutMS == -1)
			{
				while (dataReadString.Length < responseEnd)
				{
					if (this.SerialPort.BytesToRead > 0)
						this.SerialPort_DataReceived(null, null);

					if ((System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond > defaultWatchdogTimeout)
						Watchdog.Reset();
				}
			}
			else
			{
				while (dataReadString.Length < responseEnd)
				{
					if (this.SerialPort.BytesToRead > 0)
						this.SerialPort_DataReceived(null, null);

					if (aTimeoutMS != -1)
					{
						long milliseconds = (System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond;
						if (milliseconds > aTimeoutMS)
						{
							return "";
						}
					}

					if ((System.DateTime.Now.Ticks - StartTime) / System.TimeSpan.TicksPerMillisecond > defaultWatchdogTimeout)
						Watchdog.Reset();
				}
			}

			string trimmedData = dataReadString.Substring(dataStartIndex + 1);
			return trimmedData;
		}
	}
}
