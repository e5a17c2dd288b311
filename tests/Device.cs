using System;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One simulated device: a device folder of its own, and the firmware started by
    /// Program.Main in an application domain of its own (fresh statics, as after power-on).
    /// Keys go through the stand-in's keypad; power-off ends the run.
    /// </summary>
    public sealed class Device : IDisposable
    {
        public readonly string Folder;
        AppDomain domain;
        Harness harness;

        public Device(params string[] inputs)
        {
            Folder = Path.Combine(Path.GetTempPath(), "f75x-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "inputs.txt"),
                "battery_volts=7.9\nboard_temperature=25\nsd_card=in\ngps_fix=yes\ngps_latitude=37.7749\ngps_longitude=-122.4194\n" +
                "wifi_networks=Orchard:secret123:-55;Packhouse:apples99:-70\nsample=0.5\n" + string.Join("\n", inputs) + "\n");
        }

        public void SetInput(string line)
        {
            File.AppendAllText(Path.Combine(Folder, "inputs.txt"), line + "\n");
            Thread.Sleep(700);
        }

        /// <summary>Powers the device on and waits until the firmware reaches waitFor or powers off.</summary>
        public void PowerOn(Func<object> waitFor = null, int seconds = 120)
        {
            Stop();
            domain = AppDomain.CreateDomain("device", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            harness = (Harness)domain.CreateInstanceAndUnwrap(typeof(Harness).Assembly.FullName, typeof(Harness).FullName);
            harness.Start(Folder);
            Until(waitFor ?? (() => Harness.AtSplash()), seconds);
        }

        public bool PoweredOff { get { return harness.PoweredOff; } }

        /// <summary>Power off with the Power key, then on again to the splash.</summary>
        public void Restart()
        {
            Press("p");
            WaitPoweredOff();
            PowerOn();
        }

        /// <summary>Presses each key (u d l r s p) and waits until the firmware has handled it.</summary>
        public void Press(string keys)
        {
            foreach (char c in keys) harness.Press(c);
        }

        /// <summary>Evaluates f inside the device; f must capture nothing.</summary>
        public T Get<T>(Func<object> f) { return (T)harness.Run(f); }

        /// <summary>Waits until the condition, evaluated inside the device, is true or the device is off.</summary>
        public void Until(Func<object> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!harness.PoweredOff && !(bool)harness.Run(condition))
            {
                if (DateTime.Now > end) throw new TimeoutException("device did not get there in " + seconds + " s");
                Thread.Sleep(100);
            }
        }

        public void WaitPoweredOff(int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!harness.PoweredOff)
            {
                if (DateTime.Now > end) throw new TimeoutException("device did not power off");
                Thread.Sleep(100);
            }
        }

        public string Card(string path) { return Path.Combine(Folder, "sd", path); }

        public string Menu { get { return Get<string>(() => Harness.Menu()); } }

        /// <summary>Moves to the item with this text in the current menu and presses Right.</summary>
        public void Choose(string item)
        {
            string away = "d", last = "";
            for (int i = 0; i < 40; i++)
            {
                string[] items = Get<string[]>(() => Harness.MenuItems());
                int current = Get<int>(() => Core.UI.MenuController.CurrentMenuItem);
                int at = Array.IndexOf(items, item) + 1;
                if (at == current)
                {
                    Press("r");
                    return;
                }
                // Not on this page: down through the pages, and up once the last one is reached.
                string seen = string.Join("|", items) + current;
                if (at == 0 && seen == last) away = "u";
                last = seen;
                Press(at == 0 ? away : at < current ? "u" : "d");
            }
            throw new InvalidOperationException(item + " is not in " + Menu);
        }

        /// <summary>Presses the keys, then waits until the menu named takes the keys.</summary>
        public void Press(string keys, string menu)
        {
            Press(keys);
            DateTime end = DateTime.Now.AddSeconds(60);
            while (Menu != menu && !PoweredOff)
            {
                if (DateTime.Now > end) throw new TimeoutException("menu is " + Menu + ", not " + menu);
                Thread.Sleep(50);
            }
        }

        void Stop()
        {
            if (domain == null) return;
            try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { }
            domain = null;
        }

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>Lives in the device's application domain.</summary>
    public class Harness : MarshalByRefObject
    {
        static bool off;

        public void Start(string folder)
        {
            StandIn.Board.Folder = folder;
            StandIn.Board.PoweredOff = () => { off = true; Thread.Sleep(Timeout.Infinite); };
            new Thread(() => Controller.Program.Main()) { IsBackground = true }.Start();
        }

        public bool PoweredOff { get { return off; } }

        public void Press(char key) { StandIn.Keys.Press(key); }

        public object Run(Func<object> f) { return f(); }

        public static object AtSplash()
        {
            return Core.UI.MenuController.CurrentMenu is UI.Menus.Splash && !Core.Environment.handlingKeyDown;
        }

        /// <summary>The type name of the menu that takes the keys, e.g. UI.Menus.MainMenu.</summary>
        public static string Menu()
        {
            return Core.UI.MenuController.CurrentMenu == null ? "" : Core.UI.MenuController.CurrentMenu.GetType().FullName;
        }

        /// <summary>A static field of a firmware class, internal ones included.</summary>
        public static object Field(string type, string field)
        {
            return typeof(Controller.Program).Assembly.GetType(type).GetField(field).GetValue(null);
        }

        public static string[] MenuItems()
        {
            return Core.UI.MenuController.CurrentMenu.MenuItems();
        }

        public override object InitializeLifetimeService() { return null; }
    }
}
