/*
 * Tracks whether the SD card is present and mounted, using an interrupt on the card-detect pin
 * that re-runs IsMissing on every edge. Init creates the pin, checks for the card and mounts it;
 * Mount also rebuilds Environment.Apps from the card's root. Removing a mounted card shuts the
 * environment down. A card missing while unmounted shows a screen until it is inserted, then
 * reboots the device.
 */
using System;
using System.IO;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using GHI.OSHW.Hardware;
using Microsoft.SPOT.Hardware;
using System.Threading;
using Core;

namespace Core.Hardware
{
    public class SDCard
    {
        private static InputPort detectPin;

        public static bool Mounted = false;

        public static void Deinit()
        {
	        if (detectPin != null) {
	            detectPin.Dispose();
	            detectPin = null;
	        }
        }

        public static void Init()
        {
	        if (detectPin == null)
	            detectPin = new Microsoft.SPOT.Hardware.InterruptPort(MCU.Pins.SD_DETECT, false, Microsoft.SPOT.Hardware.Port.ResistorMode.PullUp, Microsoft.SPOT.Hardware.Port.InterruptMode.InterruptEdgeBoth);
	        detectPin.OnInterrupt += new NativeEventHandler(ip_OnInterrupt);
	        
	        IsMissing();
	        Mount();
	    }

        /// <summary>
        /// A high read on the pulled-up detect pin means no card. Interrupts are disabled during
        /// the check so an edge cannot re-enter it, then re-enabled before returning; with no pin,
        /// the card counts as present.
        /// </summary>
        public static bool IsMissing() {
            if (detectPin != null)
                detectPin.DisableInterrupt();

	        bool SDRemove  = false;
	        if (detectPin == null) {
	            SDRemove = false;
	        } else {
	            SDRemove = detectPin.Read();
	        }

            if (SDRemove)
            {
                if (Mounted)
                {
                    Mounted = false;
                    Environment.KeyPad.OnlyAllowPower = true;
                    Environment.Shutdown();
                    SDRemove = false;
                } else
                {
                    Screens.SDCardMissing screen = new Screens.SDCardMissing();
                    screen.Draw();

                    // Polls keys every 100 ms, with only the power key allowed, until the detect
                    // pin reads low, then enters the reboot loop below, so this branch never
                    // returns.
                    while (SDRemove)
                    {
                        Environment.KeyPad.OnlyAllowPower = true;
                        Environment.KeyPad.SetKeyCode();
                        Environment.KeyPad.CheckKeys();
                        SDRemove = detectPin.Read();
                        Thread.Sleep(100);
                    }
                    while (true) // This makes sure the Stack doesn't unwind, which can give problems.
                    {
                        PowerState.RebootDevice(true, 300);
                        Thread.Sleep(500);
                    }
                }
            }
            if (detectPin != null)
                detectPin.EnableInterrupt();

            return SDRemove;
        }

        public static void EmergencyShutdown(bool aFull) {
            // Errors while turning devices off are swallowed so that PowerSwitch.Off always runs.
            try {
                if (aFull) {
                    Beeper.Off();
                    Lamp.Off();
                    Shutter.Close();
                    Shutter.Stop();
                }

                AnalogVoltage.Disable();
                Display.Clear();
                Thread.Sleep(10);
                Display.Off();
            } catch {}
            PowerSwitch.Off();
        }

        private static void ip_OnInterrupt(uint data1, uint data2, DateTime time)
        {
            IsMissing();
        }

        public static void Flush()
        {
            VolumeInfo sdvolume = VolumeInfo.GetVolumes()[0];
            sdvolume.FlushAll();
        }

        public static void Mount()
        {
	        if (detectPin.Read()) {
                Mounted = false;
	            return;
	        }
	        
	        StorageDev.MountSD();
	        
	        VolumeInfo sdvolume = VolumeInfo.GetVolumes()[0];
	        sdvolume.Refresh();
	        
	        // Scan for app files, when SD mounts
	        string[] files = Directory.GetFiles(@"\SD");
	        int AppCount = 0;
	        // Names are collected into an array sized for every file, then copied into an
	        // exact-size Environment.Apps. A match needs .APP after the first character, in any
	        // case, and each name drops four characters at each end: \SD\GAME.APP (12 chars) gives
	        // Substring(4, 4) = GAME.
	        string[] apps = new string[files.Length];
	        for (int I = 0; I < files.Length; I++) {
	            if (files[I].ToUpper().IndexOf(".APP") > 0) {
	                apps[AppCount] = files[I].Substring(4, files[I].Length - 8);
	                AppCount = AppCount + 1;
	            }
	        }
	        Environment.Apps = new string[AppCount];
	        for (int I = 0; I < AppCount; I++) {
	            Environment.Apps[I] = apps[I];
	        }
	        Mounted = true;
	    }

        public static void Unmount()
        {
        }
    }
}
