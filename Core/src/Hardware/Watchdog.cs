/*
 * Drives a hardware watchdog through memory-mapped registers: Initialize sets the prescaler and
 * reload value and arms it, and Reset must then be called periodically to reload the counter.
 */
using System.Diagnostics;
using Microsoft.SPOT;
using GHI.OSHW.Hardware.LowLevel;

namespace Core.Hardware
{
    public static class Watchdog
    {
        const uint WATCHDOG_BASE = 0x40003000;
        const uint KEYREG = WATCHDOG_BASE + 0x00; // Key register
        const uint PREREG = WATCHDOG_BASE + 0x04; // Prescaler register
        const uint RELREG = WATCHDOG_BASE + 0x08; // Reload register
        const uint SRREG = WATCHDOG_BASE + 0x0C; // Status register

        static Register IWDG_KR;
        /// <summary>
        /// Must be set true before Initialize is called; while it is false, or while a debugger is
        /// attached, both methods do nothing.
        /// </summary>
        public static bool Enabled = false;

        public static void Initialize()
        {
            if (Enabled == false) return;
            if (Debugger.IsAttached) return;

            IWDG_KR = new Register(KEYREG);
            Register IWDG_PR = new Register(PREREG);
            Register IWDG_RLR = new Register(RELREG);
            Register IWDG_SR = new Register(SRREG);

            IWDG_KR.Write(0x5555u); //enable register access for further manipulation
            IWDG_PR.SetBits(0x07u); //128 prescaler
            IWDG_RLR.SetBits(0x0FFFu); //max reset time
            IWDG_KR.Write(0xCCCCu);
        }

        public static void Reset()
        {
            if (Enabled == false) return;
            if (Debugger.IsAttached == true) return;

            // Does nothing if Initialize has not created the key register.
            if (IWDG_KR != null) IWDG_KR.Write(0xAAAAu); // reload watchdog register                    
        }
    }
}
