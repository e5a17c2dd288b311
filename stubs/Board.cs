// Stand-in for the device: the simulated board behind the NETMF/GHI stand-in classes.
// All state of one device lives in one folder (F75X_DEVICE, default ./device): flash images,
// RTC offset, settable inputs (inputs.txt), the screen image and the SD card folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace StandIn
{
    public static class Board
    {
        public static string Folder;
        public static string CardFolder;
        static readonly Dictionary<int, bool> outputs = new Dictionary<int, bool>();
        static readonly Dictionary<string, string> inputs = new Dictionary<string, string>();
        static string inputsText;
        public static readonly object Sync = new object();

        /// <summary>When the screen or the beeper last changed.</summary>
        public static DateTime LastActivity = DateTime.UtcNow;

        /// <summary>Called instead of ending the process when the power latch drops (tests).</summary>
        public static Action PoweredOff;

        static bool started;

        public static void Start()
        {
            if (started) return;
            started = true;
            Folder = Path.GetFullPath(Folder ?? System.Environment.GetEnvironmentVariable("F75X_DEVICE") ?? "device");
            CardFolder = Path.Combine(Folder, "sd");
            Directory.CreateDirectory(Folder);
            string inputsFile = Path.Combine(Folder, "inputs.txt");
            if (!File.Exists(inputsFile)) File.WriteAllText(inputsFile, DefaultInputs);
            if (!Directory.Exists(CardFolder)) Card.MakeNew(CardFolder);
            ReadInputs();
            Memory.Load();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Memory.Save();
            new Thread(WatchInputs) { IsBackground = true }.Start();
            if (PoweredOff == null) Keys.StartReadingInput();
        }

        const string DefaultInputs =
            "# Settable inputs of the device stand-in (an F75X_<NAME> environment variable overrides a line)\n" +
            "battery_volts=7.9\n" +
            "board_temperature=25\n" +
            "sd_card=in\n" +
            "gps_fix=yes\n" +
            "gps_latitude=37.7749\n" +
            "gps_longitude=-122.4194\n" +
            "# wifi networks: ssid:key:rssi separated by ;\n" +
            "wifi_networks=Orchard:secret123:-55;Packhouse:apples99:-70\n" +
            "# sample: 256 reflectance values (0..1) separated by , or one value for all pixels\n" +
            "sample=0.5\n";

        static void ReadInputs()
        {
            string file = Path.Combine(Folder, "inputs.txt");
            inputsText = File.ReadAllText(file);
            var read = new Dictionary<string, string>();
            foreach (string line in inputsText.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 1) continue;
                read[line.Substring(0, eq).Trim().ToLowerInvariant()] = line.Substring(eq + 1).Trim();
            }
            lock (inputs) { inputs.Clear(); foreach (var kv in read) inputs[kv.Key] = kv.Value; }
        }

        static void WatchInputs()
        {
            bool cardIn = CardIn;
            while (true)
            {
                Thread.Sleep(300);
                try
                {
                    string file = Path.Combine(Folder, "inputs.txt");
                    if (File.ReadAllText(file) != inputsText) ReadInputs();
                }
                catch (IOException) { }
                Card.AddUpperCaseNames(CardFolder, 3);
                if (CardIn != cardIn)
                {
                    cardIn = CardIn;
                    Microsoft.SPOT.Hardware.NativeEventDispatcher.Raise(Pins.SdDetect, cardIn ? 0u : 1u);
                }
            }
        }

        public static string Input(string name)
        {
            string env = System.Environment.GetEnvironmentVariable("F75X_" + name.ToUpperInvariant());
            if (!string.IsNullOrEmpty(env)) return env;
            lock (inputs) { string v; return inputs.TryGetValue(name, out v) ? v : ""; }
        }

        public static double Number(string name)
        {
            double d;
            return double.TryParse(Input(name), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static bool CardIn { get { return Input("sd_card") != "out"; } }

        public static void Write(int pin, bool level)
        {
            bool was;
            lock (outputs) { was = Output(pin, false); outputs[pin] = level; }
            if (pin == Pins.Beeper) LastActivity = DateTime.UtcNow;
            if (pin == Pins.ShutterState && !level) Spectrometer.ShutterOpen = Output(Pins.ShutterDirection, false);
            if (pin == Pins.PowerLatch && was && !level) PowerOff();
        }

        public static bool Output(int pin, bool otherwise)
        {
            lock (outputs) { bool v; return outputs.TryGetValue(pin, out v) ? v : otherwise; }
        }

        /// <summary>The level the firmware reads on an input pin.</summary>
        public static bool Read(int pin, bool pullUp)
        {
            bool key;
            if (Keys.Level(pin, out key)) return key;
            if (pin == Pins.SdDetect) return !CardIn;
            if (pin == Pins.BoardId) return I2C.LastWrite == 2 || I2C.LastWrite == 4;
            if (pin == Pins.GpsBoot) return true;
            return Output(pin, pullUp);
        }

        public static void PowerOff()
        {
            Microsoft.SPOT.Debug.Print("power off at " + System.Environment.StackTrace);
            Memory.Save();
            if (PoweredOff != null) { PoweredOff(); return; }
            Console.Out.Flush();
            System.Environment.Exit(0);
        }

        /// <summary>Starts the firmware again in a new process; external RAM is handed over.</summary>
        public static void Reboot()
        {
            Memory.SaveRamForReboot();
            Memory.Save();
            if (PoweredOff != null) { PoweredOff(); return; }
            Memory.HandedOver = true;
            var self = System.Reflection.Assembly.GetEntryAssembly().Location;
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + self + "\"") { UseShellExecute = false, RedirectStandardInput = true };
            var p = System.Diagnostics.Process.Start(psi);
            p.StandardInput.AutoFlush = true;
            Keys.ForwardTo(p.StandardInput);
            p.WaitForExit();
            System.Environment.Exit(p.ExitCode);
        }
    }

    /// <summary>Pin numbers of the MAR_2020 board (SEP_2016 layout) that the stand-in acts on.</summary>
    public static class Pins
    {
        public const int PowerLatch = 30, SdDetect = 89, BoardId = 51, GpsBoot = 68, KeyInterrupt = 102,
            Lamp = 103, Beeper = 28, ShutterState = 60, ShutterDirection = 59, DisplayChipSelect = 38, FlashChipSelect = 2, FlashWrite = 3,
            Up = 106, Down = 54, Left = 99, Right = 107, Save = 33, Power = 69;
    }
}
