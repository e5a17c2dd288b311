// Stand-in for NETMF's Microsoft.SPOT, Microsoft.SPOT.Hardware and Microsoft.SPOT.IO: the
// members the firmware calls, acting on the simulated board (Board, Memory, SpiBus).
using System;
using System.Collections.Generic;
using System.Threading;
using StandIn;

namespace Microsoft.SPOT
{
    public static class Debug
    {
        static readonly bool print = System.Environment.GetEnvironmentVariable("F75X_DEBUG") == "1";
        /// <summary>
        /// Output appears only when the environment variable F75X_DEBUG is "1" and goes to standard
        /// error, whereas NETMF writes every message to the debug output.
        /// </summary>
        public static void Print(string text) { if (print) Console.Error.WriteLine(text); }
        /// <summary>
        /// Returns 16 MiB less the host process's managed heap size taken modulo 16 MiB, rather
        /// than the device's free bytes as NETMF does; force only starts a host collection.
        /// </summary>
        public static uint GC(bool force) { if (force) System.GC.Collect(); return (uint)Math.Max(0, 16 * 1024 * 1024 - System.GC.GetTotalMemory(false) % (16 * 1024 * 1024)); }
        public static void EnableGCMessages(bool enable) { }
    }

    public static class ResourceUtility
    {
        public static object GetObject(System.Resources.ResourceManager rm, Enum id) { return rm.GetObject(id.ToString()); }
    }
}

namespace Microsoft.SPOT.IO
{
    public class VolumeInfo
    {
        public string Name = "SD";
        /// <summary>
        /// Lists one volume, always named "SD", only while Board.CardIn is set; FlushAll and
        /// Refresh do nothing here.
        /// </summary>
        public static VolumeInfo[] GetVolumes() { return Board.CardIn ? new[] { new VolumeInfo() } : new VolumeInfo[0]; }
        public void FlushAll() { }
        public void Refresh() { }
    }
}

namespace Microsoft.SPOT.Hardware
{
    public delegate void NativeEventHandler(uint data1, uint data2, DateTime time);

    public static class Cpu
    {
        public enum Pin : int { GPIO_NONE = -1, GPIO_Pin0 = 0, GPIO_Pin1, GPIO_Pin2, GPIO_Pin3, GPIO_Pin4, GPIO_Pin5, GPIO_Pin6, GPIO_Pin7, GPIO_Pin8, GPIO_Pin9 }
        public enum AnalogChannel { ANALOG_0, ANALOG_1, ANALOG_2, ANALOG_3 }
        public enum AnalogOutputChannel { ANALOG_OUTPUT_0, ANALOG_OUTPUT_1 }
    }

    /// <summary>Interrupts are raised by the simulated board and run on one dispatcher thread.</summary>
    public class NativeEventDispatcher : IDisposable
    {
        static readonly List<NativeEventDispatcher> all = new List<NativeEventDispatcher>();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread thread;
        static int running;
        protected readonly int pin;
        bool enabled;

        public event NativeEventHandler OnInterrupt;

        protected NativeEventDispatcher(int pin) { Board.Start(); this.pin = pin; lock (all) all.Add(this); }

        public virtual void EnableInterrupt() { enabled = true; }
        public virtual void DisableInterrupt() { enabled = false; }
        public virtual void Dispose() { lock (all) all.Remove(this); }

        public static bool Busy { get { lock (queue) return queue.Count > 0 || running > 0; } }

        public static bool Listening(int pin) { lock (all) return all.Exists(d => d.pin == pin && d.enabled && d.OnInterrupt != null); }

        public static void Raise(int pin, uint state)
        {
            NativeEventDispatcher[] targets;
            lock (all) targets = all.FindAll(d => d.pin == pin && d.enabled && d.OnInterrupt != null).ToArray();
            lock (queue)
            {
                foreach (var d in targets)
                {
                    var handler = d.OnInterrupt;
                    queue.Enqueue(() => handler((uint)pin, state, DateTime.Now));
                }
                if (thread == null) { thread = new Thread(Dispatch) { IsBackground = true }; thread.Start(); }
                Monitor.PulseAll(queue);
            }
        }

        static void Dispatch()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    while (queue.Count == 0) Monitor.Wait(queue);
                    next = queue.Dequeue();
                    running++;
                }
                try { next(); }
                catch (Exception e) { Debug.Print("interrupt handler: " + e); }
                finally { lock (queue) running--; }
            }
        }
    }

    public class Port : NativeEventDispatcher
    {
        public enum ResistorMode { Disabled, PullDown, PullUp }
        public enum InterruptMode { InterruptNone, InterruptEdgeLow, InterruptEdgeHigh, InterruptEdgeBoth, InterruptEdgeLevelHigh, InterruptEdgeLevelLow }
        protected Port(Cpu.Pin pin) : base((int)pin) { }
    }

    public class OutputPort : Port
    {
        public OutputPort(Cpu.Pin pin, bool initialState) : base(pin) { Board.Write(this.pin, initialState); }
        public void Write(bool state) { Board.Write(pin, state); }
    }

    public class InputPort : Port
    {
        readonly bool pullUp;
        public InputPort(Cpu.Pin pin, bool glitchFilter, ResistorMode resistor) : base(pin) { pullUp = resistor == ResistorMode.PullUp; }
        public bool Read() { return Board.Read(pin, pullUp); }
    }

    public class InterruptPort : InputPort
    {
        /// <summary>
        /// The glitch filter and interrupt mode are ignored: a raised interrupt reaches the handler
        /// whatever its edge or level, and ClearInterrupt does nothing, so level interrupts need no
        /// clearing here as they do on NETMF.
        /// </summary>
        public InterruptPort(Cpu.Pin pin, bool glitchFilter, ResistorMode resistor, InterruptMode mode) : base(pin, glitchFilter, resistor) { }
        public void ClearInterrupt() { }
    }

    public class AnalogInput : IDisposable
    {
        readonly Cpu.AnalogChannel channel;
        public double Scale = 1, Offset;
        public AnalogInput(Cpu.AnalogChannel channel) : this(channel, 1, 0, 12) { }
        /// <summary>
        /// precisionInBits is ignored; ReadRaw always works on a 12-bit scale.
        /// </summary>
        public AnalogInput(Cpu.AnalogChannel channel, double scale, double offset, int precisionInBits) { Board.Start(); this.channel = channel; Scale = scale; Offset = offset; }

        /// <summary>12-bit reading: ADC1 is the battery behind its 3.05 divider on a 3.3 V reference,
        /// ADC2 the board temperature sensor (raw = (degrees + 23) / 0.06 on this board).</summary>
        public int ReadRaw()
        {
            double raw = channel == Cpu.AnalogChannel.ANALOG_1 ? Board.Number("battery_volts") / 3.05 / 3.3 * 4095
                : channel == Cpu.AnalogChannel.ANALOG_2 ? (Board.Number("board_temperature") + 23) / 0.06 : 0;
            return (int)Math.Max(0, Math.Min(4095, Math.Round(raw)));
        }

        public double Read() { return ReadRaw() / 4095.0 * Scale + Offset; }
        public void Dispose() { }
    }

    public class AnalogOutput : IDisposable
    {
        public double Scale = 1;
        /// <summary>
        /// The channel is ignored, so outputs opened on different channels all drive the same
        /// value.
        /// </summary>
        public AnalogOutput(Cpu.AnalogOutputChannel channel) { }
        /// <summary>The only output is the spectrometer's DAC offset.</summary>
        public void Write(double level) { Spectrometer.DacOffset = level * Scale; }
        public void Dispose() { }
    }

    public class SPI : IDisposable
    {
        public enum SPI_module { SPI1, SPI2, SPI3 }

        public class Configuration
        {
            public readonly Cpu.Pin ChipSelect_Port;
            public readonly bool ChipSelect_ActiveState;
            public readonly uint Clock_RateKHz;
            public readonly SPI_module SPI_mod;
            public readonly Cpu.Pin BusyPin;
            public readonly int BusyPinTimeout;

            public Configuration(Cpu.Pin chipSelect, bool chipSelectActive, uint setupTime, uint holdTime, bool clockIdle, bool clockEdge,
                uint clockKHz, SPI_module module, Cpu.Pin busyPin, bool busyActive, int busySetup, int busyTimeout)
            {
                ChipSelect_Port = chipSelect; ChipSelect_ActiveState = chipSelectActive; Clock_RateKHz = clockKHz;
                SPI_mod = module; BusyPin = busyPin; BusyPinTimeout = busyTimeout;
            }
        }

        public Configuration Config;
        public SPI(Configuration config) { Board.Start(); Config = config; }

        public void Write(byte[] writeBuffer) { SpiBus.Transfer(Config, writeBuffer, null, 0); }
        public void WriteRead(byte[] writeBuffer, byte[] readBuffer) { SpiBus.Transfer(Config, writeBuffer, readBuffer, 0); }
        public void WriteRead(byte[] writeBuffer, byte[] readBuffer, int startReadOffset) { SpiBus.Transfer(Config, writeBuffer, readBuffer, startReadOffset); }
        public void Dispose() { }
    }

    public static class PowerState
    {
        /// <summary>
        /// soft is ignored; after Board.Reboot the calling thread sleeps forever instead of the
        /// device restarting in place, and the overload drops exceptionTimeout.
        /// </summary>
        public static void RebootDevice(bool soft) { Board.Reboot(); Thread.Sleep(Timeout.Infinite); }
        public static void RebootDevice(bool soft, int exceptionTimeout) { RebootDevice(soft); }
    }

    public static class Utility
    {
        /// <summary>
        /// DateTime.Now gives the time set, moving on from there: the local zone becomes one whose
        /// offset is that time less the machine's UTC time. The machine's clock is not changed.
        /// </summary>
        public static void SetLocalTime(DateTime time)
        {
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
            var zone = TimeZoneInfo.CreateCustomTimeZone("Device", TimeSpan.Zero, "Device", "Device");
            typeof(TimeZoneInfo).GetField("_baseUtcOffset", hidden).SetValue(zone, time - DateTime.UtcNow);
            object cache = typeof(TimeZoneInfo).GetField("s_cachedData", hidden).GetValue(null);
            cache.GetType().GetField("_localTimeZone", hidden).SetValue(cache, zone);
        }

        public static uint ExtractValueFromArray(byte[] data, int pos, int size)
        {
            uint value = 0;
            for (int i = size - 1; i >= 0; i--) value = (value << 8) | data[pos + i];
            return value;
        }
    }
}
