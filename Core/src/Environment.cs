/*
 * Process-wide firmware state kept in static fields: app choice, storage folders, training set and
 * lot names, key-handling flags, the shared SPI bus and shutdown flags. LoadApp picks the next
 * boot app by leaving one marker file and then calls Reboot. Reboot can first write a six-byte
 * pattern to the start of the SRAM temp space. Shutdown zeroes that same region, flushes the card,
 * beeps and finally sets shutDown.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using Microsoft.SPOT.Hardware;

namespace Core
{
	public class Environment
	{
		public static string[] Apps = new string[] { };
		public static string CurrentAppFilename = "";
		public static Common.App CurrentApp = null;

		public static bool HasScripts = false;
		public static bool ExecutingScript = false;
		public static string DataEntryBuffer = "";

		public static Hardware.KeyPad KeyPad;

		public static long BootTime = 0;
		public static string Version = "";

		public static string CacheFolder = @"\SD\Cache\";
		public static string ArchiveFolder = @"";
		public static string RootFolder = @"\SD\";
		public static string SettingsFolder = @"\SD\Settings\";

		public static bool SkipPost = false;
		public static bool DebugMemoryMode = false;

		public static string CurrentTrainingSet = "";
		public static ushort CurrentTrainingSetRecordCount = 0;
		public static ushort CurrentTrainingSetScansToAverage = 0;

		public static string CurrentLot = "\\";
		public static string CurrentFile = "";

		public static SPI SPI = null;
		public static bool SleepStateChanging = false;
		public static bool AllowSleep = true;

		public static string[] RecentLots = new string[] { };

		public static bool ShuttingDown = false;

		public static bool USBMode = false;

		public static AutoResetEvent shutDown = new AutoResetEvent(false);

		public static bool RefreshOnAnyKey = false;

		public static bool ignoreKeys = false;
		public static long lastKeypress = -1;

		public static bool LoadModelMenu = false;
		public static bool LoadMeasurementMenu = false;

		public static void AddRecentLot(string aNewLot)
		{
			// A lot already in the list stays where it is and is not moved to the front. A new lot
			// goes first and at most two older ones are kept, so {A,B,C} plus D gives {D,A,B}.
			if (Array.IndexOf(RecentLots, aNewLot) == -1)
			{
				if (RecentLots.Length > 1)
				{
					RecentLots = new string[] {aNewLot, RecentLots[0], RecentLots[1]};
				}
				else if (RecentLots.Length == 1)
				{
					RecentLots = new string[] { aNewLot, RecentLots[0] };
				}
				else
				{
					RecentLots = new string[] { aNewLot };
				}
			}
		}

		public static bool handlingKeyDown = false;

		public static void ResetKeyHandler()
		{
			handlingKeyDown = false;
			ignoreKeys = false;
		}

		public static bool IsF750 = true;

		public static string InstrumentTitle = "F-750";
		public static int BoardVersion = 0;

		public static void LoadApp(string aApp, bool aSticky)
		{
			if (Directory.Exists(@"\SD\Apps\"))
			{
				string[] aFiles = Directory.GetFiles(@"\SD\Apps\");
				foreach (string s in aFiles)
				{
					// This match also catches .bootonce names, so every earlier marker is removed
					// and only the one written below remains.
					int i = s.ToLower().IndexOf(".boot");
					if (i > -1)
						File.Delete(s);
				}

			}
			else
				Directory.CreateDirectory(@"\SD\Apps\");

			// The markers are empty files; only the name and extension carry the sticky or
			// one-time choice.
			if (aSticky)
				File.WriteAllBytes(@"\SD\Apps\" + aApp + ".boot", new byte[] { });
			else
				File.WriteAllBytes(@"\SD\Apps\" + aApp + ".bootonce", new byte[] { });



			Environment.Reboot(true, true);
		}

		public static void Reboot(bool aSkipPost, bool aHardReboot)
		{
			if (aSkipPost)
			{
				byte[] data = { 0x0F, 0xF0, 0x0F, 0xF0, 0x0F, 0xF0 };
				// Shutdown writes six zero bytes to this same address.
				GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Hardware.SRAM.MemoryMap.BeginningOfTempSpace, data, 0, data.Length);
			}

			PowerState.RebootDevice(aHardReboot);
		}

		public static void Shutdown()
		{
			// The first volume is flushed before anything else so buffered file writes reach the
			// card first.
			if (Core.Hardware.SDCard.Mounted && VolumeInfo.GetVolumes().Length > 0)
				VolumeInfo.GetVolumes()[0].FlushAll();

			byte[] data = new byte[6];
			GHI.OSHW.Hardware.LowLevel.AddressSpace.Write((uint)Hardware.SRAM.MemoryMap.BeginningOfTempSpace, data, 0, data.Length);

			// KeyPad must already be assigned. Keys are ignored before the three 100 ms beeps, and
			// shutDown is set last so a waiting thread acts only after them.
			ShuttingDown = true;
			KeyPad.IgnoreKeys = true;
			Core.Hardware.Beeper.On(100); Thread.Sleep(100);
			Core.Hardware.Beeper.On(100); Thread.Sleep(100);
			Core.Hardware.Beeper.On(100); Thread.Sleep(100);
			shutDown.Set();
		}
	}
}
