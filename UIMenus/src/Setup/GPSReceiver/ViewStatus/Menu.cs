/*
 * Live GPS status screen. gpsMonitor runs on its own thread and draws the status once after a full
 * update. Then, every 250 ms while GPS is enabled, it refreshes and redraws the status. This
 * continues until AbortGPS sets the shared flag and waits for the thread to end.
 */
using Core.Hardware;
using Core.Screens;
using Core.UI;
using System;
using System.Threading;

namespace UI.Menus.Setup.GPSReceiver.ViewStatus
{
	public class Menu : IMenu
	{
		private string[] mMenuItems = new string[] { " " };

		private static ushort GPSMonitorRefreshDelay;

		public static ManualResetEvent GPSMonitorResetEvent;

		public static bool IsUpdatingGPS;

		public static Thread gpsThread;

		public static bool AbortGPSThread;

		static Menu()
		{
			GPSMonitorRefreshDelay = 250;
			GPSMonitorResetEvent = new ManualResetEvent(false);
			IsUpdatingGPS = false;
			gpsThread = null;
			AbortGPSThread = false;
		}

		public Menu()
		{
			AbortGPSThread = false;
		}

		public int DefaultItem()
		{
			return 1;
		}

		public string[] MenuItems()
		{
			return this.mMenuItems;
		}

		public static void gpsMonitor()
		{
			GPSStatus gpsStatus = new GPSStatus();
			gpsStatus.Draw();
			GPS.UpdateStatus(true);
			// Exceptions inside the loop are swallowed so one failed update does not stop
			// monitoring. The watchdog is reset on each pass.
			while (!AbortGPSThread)
			{
				try
				{
					IsUpdatingGPS = true;
					Watchdog.Reset();
					if (GPS.Enabled)
					{
						GPS.UpdateStatus(false);
						gpsStatus.Draw();
					}
					IsUpdatingGPS = false;
					Thread.Sleep(GPSMonitorRefreshDelay);
				}
				catch
				{
					IsUpdatingGPS = false;
					Thread.Sleep(GPSMonitorRefreshDelay);
				}
			}
		}

		/// <summary>
		/// Polls every 150 ms until the thread exits. A null gpsThread throws on IsAlive, and the
		/// catch ignores it.
		/// </summary>
		public static void AbortGPS()
		{
			try
			{
				AbortGPSThread = true;
				while (gpsThread.IsAlive)
				{
					Thread.Sleep(150);
				}
				gpsThread = null;
			}
			catch
			{
			}
		}

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				// The monitor thread is stopped, with keys ignored meanwhile, before the GPS menu
				// redraws the screen.
				Core.Environment.ignoreKeys = true;
				Menu.AbortGPS();
				Core.Environment.ignoreKeys = false;
				MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Menu());
				MenuController.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				Core.Hardware.Beeper.On(250);
			}
		}
	}
}
