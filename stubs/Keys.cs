// Stand-in for the six front keys: key presses come from standard input, one character each
// (u Up, d Down, l Left, r Right, s Save, p Power), or from Keys.Press.
using System;
using System.Threading;

namespace StandIn
{
    public static class Keys
    {
        static int pressed = -1;
        static bool seen;
        static long reads;
        static System.IO.TextWriter forward;

        public static bool Level(int pin, out bool level)
        {
            level = true;
            if (pin != Pins.Up && pin != Pins.Down && pin != Pins.Left && pin != Pins.Right && pin != Pins.Save && pin != Pins.Power)
                return false;
            if (pin == Pins.Up) Interlocked.Increment(ref reads);
            if (pin == pressed) { level = false; seen = true; }
            return true;
        }

        public static int PinOf(char key)
        {
            switch (key)
            {
                case 'u': return Pins.Up;
                case 'd': return Pins.Down;
                case 'l': return Pins.Left;
                case 'r': return Pins.Right;
                case 's': return Pins.Save;
                case 'p': return Pins.Power;
                default: return -1;
            }
        }

        public static void StartReadingInput()
        {
            new Thread(() =>
            {
                int c = Console.In.Read();
                // Like a person, the first key waits until the keypad is there and the start-up has
                // settled: screen and beeper still for 1.5 s.
                for (int i = 0; i < 1200 && !(Microsoft.SPOT.Hardware.NativeEventDispatcher.Listening(Pins.KeyInterrupt)
                    && DateTime.UtcNow - Board.LastActivity > TimeSpan.FromSeconds(1.5)); i++)
                    Thread.Sleep(100);
                for (; c >= 0; c = Console.In.Read())
                {
                    if (forward != null) forward.Write((char)c);
                    else Press((char)c);
                }
                if (forward != null) forward.Close();
            }) { IsBackground = true }.Start();
        }

        /// <summary>After a reboot into a new process, the keys go on to it.</summary>
        public static void ForwardTo(System.IO.TextWriter aProcessInput) { forward = aProcessInput; }

        /// <summary>
        /// Drives the key's pin low and raises the key interrupt; releases the pin after at least
        /// 150 ms once the firmware has read it, then waits until the firmware has handled the key:
        /// the interrupt handler has returned, or the keys are polled again (the Up key, which every
        /// poll reads first, read three times).
        /// </summary>
        public static void Press(char key)
        {
            int pin = PinOf(key);
            if (pin < 0) return;
            seen = false;
            pressed = pin;
            Microsoft.SPOT.Hardware.NativeEventDispatcher.Raise(Pins.KeyInterrupt, 1);
            Thread.Sleep(150);
            for (int i = 0; i < 300 && !seen; i++) Thread.Sleep(10);
            pressed = -1;
            long before = Interlocked.Read(ref reads);
            Thread.Sleep(50);
            for (int i = 0; i < 6000 && Microsoft.SPOT.Hardware.NativeEventDispatcher.Busy && Interlocked.Read(ref reads) < before + 3; i++)
                Thread.Sleep(10);
        }
    }
}
