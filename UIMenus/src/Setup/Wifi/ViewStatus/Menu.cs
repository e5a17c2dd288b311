/*
 * Shows GPS status while a monitor routine refreshes it. gpsMonitor draws a GPSStatus once, then
 * every 250 ms resets the watchdog and, when GPS is enabled, updates and redraws the status until
 * AbortGPSThread is set; any exception is swallowed and the loop goes on. AbortGPS raises that
 * flag and polls every 150 ms until gpsThread has finished. Left stops the monitor while keys are
 * ignored, then returns to the GPS receiver menu.
 */
using System;
using System.Threading;
using Core.Screens;
using Core.Utils;
using Core.UI;
using Core.Hardware;
using UI.Menus.Setup.GPSReceiver;
using Microsoft.SPOT.Hardware;

namespace UI.Menus.Setup.Wifi.ViewStatus
{
    public class Menu : IMenu
    {
        private static ushort GPSMonitorRefreshDelay = 250;

        public static ManualResetEvent GPSMonitorResetEvent= new ManualResetEvent(false);

        public static bool IsUpdatingGPS = false;

        public static Thread gpsThread = null;

        public static bool AbortGPSThread = false;

        /// <summary>
        /// A single blank entry; the visible content comes from the GPS status drawing, not from
        /// menu items.
        /// </summary>
        private string[] mMenuItems = new string[] { " " };

        public Menu()
        {
            // Clearing the flag on construction lets a new monitor loop run after an earlier
            // abort.
            AbortGPSThread = false;
        }

        public int DefaultItem()
        {
            return 1;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public static void gpsMonitor()
        {
            GPSStatus gpsStatus = new GPSStatus();
            gpsStatus.Draw();
            while (!AbortGPSThread)
            {
                try
                {
                    // IsUpdatingGPS is true only while one refresh runs and is cleared before each
                    // sleep, on both the normal and the error path.
                    IsUpdatingGPS = true;
                    Core.Hardware.Watchdog.Reset();
                    if (GPS.Enabled)
                    {
                        GPS.UpdateStatus(true);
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

        public static void AbortGPS()
        {
            try
            {
                AbortGPSThread = true;
                // With gpsThread null this line throws and the empty catch ends the method,
                // leaving AbortGPSThread set.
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
                // Keys are ignored while waiting for the monitor to stop, so presses during the
                // wait are not handled.
                Core.Environment.ignoreKeys = true;
                AbortGPS();
                Core.Environment.ignoreKeys = false;
                MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                // Right only beeps; Up and Down do nothing on this screen.
                Beeper.On(250);
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
            }
        }
    }
}
