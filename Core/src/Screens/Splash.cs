/*
 * Builds the ready screen from SRAM contents, black panels behind two button hints, the ready
 * title, version and serial number. UpdateBatteryLevel adds a battery gauge and percentage at top
 * right, optionally taking a fresh reading first.
 */
using System;

using Core.Hardware;
using Core.Utils;
using GHI.OSHW.Hardware.LowLevel;

namespace Core.Screens
{
    using static Core.Text.Phrases;
    public class Splash
    {
        public void Draw(bool aDisplay, bool aDrawBattery)
        {
            // Shutdown is checked before and after the SRAM read and before the display update, so
            // a shutdown mid-draw never updates the screen.
            if (Environment.ShuttingDown)
                return;

            // Fills the whole display buffer with bytes read from SRAM at MemoryTestBlockStart, so
            // nothing drawn earlier survives.
            AddressSpace.Read((uint)SRAM.MemoryMap.MemoryTestBlockStart, Display.Buffer, 0, Display.Buffer.Length);

            if (Environment.ShuttingDown)
                return;

            Drawing.DrawRectangle(25, 100, 45, 75, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(105, 100, 210, 75, true, Drawing.PixelColor.Black);

			FontUtils.MeasureString(FontUtils.FontSize.Tiny, Common.SPLASH_BUTTON_1_PREFIX);
			SmallFont.DrawString(ref Display.Buffer, Common.SPLASH_BUTTON_1_PREFIX, 10, 108, false);
            SmallFont.DrawString(ref Display.Buffer, Common.SPLASH_BUTTON_1_SUFFIX, 108, 108, false);
            SmallFont.DrawString(ref Display.Buffer, Common.SPLASH_BUTTON_2_PREFIX, 10, 153, false);
            SmallFont.DrawString(ref Display.Buffer, Common.SPLASH_BUTTON_2_SUFFIX, 108, 153, false);
            LargeFont.DrawString(ref Display.Buffer, Common.READY, 5, 5, false);

            TinyFont.DrawString(ref Display.Buffer, Environment.Version, 280, 220, false);
            TinyFont.DrawString(ref Display.Buffer, "S/N: " + Device.SerialNumber, 10, 220, false);

            if (Environment.ShuttingDown)
                return;

            if (aDisplay)
				Display.Update(Display.Buffer);

			// The gauge is drawn only when the screen is shown; aDrawBattery then only decides
			// whether the gauge causes another display update.
			if (aDisplay)
				UpdateBatteryLevel(aDrawBattery);
        }

        /* For convenience when we don't want to pass other boolean params */
        public void Draw()
        {
            Draw(true, true);
        }

		public void UpdateBatteryLevel(bool aUpdateDisplay)
		{
			UpdateBatteryLevel(aUpdateDisplay, true, true);
		}

        public void UpdateBatteryLevel(bool aUpdateDisplay, bool aIgnorePath, bool aUpdateBattery)
        {
			double capacity;
			// aUpdateBattery selects a fresh Battery.Update reading over the cached
			// Battery.Capacity.
			if (aUpdateBattery)
				capacity = Battery.Update();
			else
				capacity = Battery.Capacity;

            /* Cover up any existing drawing */
            Drawing.DrawRectangle(335, 6, 22, 12, false, Drawing.PixelColor.White);
            Drawing.DrawRectangle(335, 6, 22, 12, false, Drawing.PixelColor.White);
            Drawing.DrawRectangle(337, 8, 18, 8, true, Drawing.PixelColor.Black);

            /* Draw new level */
			int max = 18;
			int min = 1;

			// Example: capacity 50 gives (int)(1 + 0.17 * 50) = 9, clamped to at least 1, plus 1
			// is 10 pixels; capacity 0 gives 2.
			int barWidth = 1 + Math.Max(Math.Min((int)(min + ((max - min) / 100.0f) * capacity), 100), 1);

            // The frame is cleared on every call, but the bar and percentage appear only when
            // aIgnorePath is true.
            if (aIgnorePath)
            {
                Drawing.DrawRectangle(337, 8, barWidth, 8, true, Drawing.PixelColor.White);
                Drawing.DrawRectangle(357, 8, 2, 8, false, Drawing.PixelColor.White);

                // Caps the label at 99%.
                if (capacity >= 100.0)
                    capacity = 99.0;

                TinyFont.DrawString(ref Display.Buffer, (int)capacity + "%", 365, 5, false);

                if (aUpdateDisplay) 
                    Display.Update(Display.Buffer);
            }
        }
    }
}
