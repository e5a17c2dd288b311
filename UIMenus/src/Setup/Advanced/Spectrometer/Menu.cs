/*
 * Spectrometer submenu under advanced setup, offering pixel coefficients and DAC offset. The
 * DAC-offset entry opens a numeric prompt pre-filled with the stored offset, and its callback
 * treats an entered value above 100 as a target average ADC count: it sweeps the DAC offset
 * upward, reading a spectrum at each step, until the 256-pixel average lies within 100 counts of
 * the target, then stores and applies that offset. Values of 100 or below skip the sweep and are
 * stored directly when they lie strictly between 0 and 1.
 */
using System;
using Core.UI;
using Core.Screens;
using Core.Utils;
using Microsoft.SPOT;
using Core.Text.Menus.Setup.Advanced.Spectrometer;

namespace UI.Menus.Setup.Advanced.Spectrometer
{
    class Menu : ExtendedMenuBaseClass
    {
        /// <summary>
        /// Private static row remembered between instances of this submenu; OnLeft and OnRight
        /// store it and the constructor restores it.
        /// </summary>
        private static int DefaultVisibleItem = 1;

        AbstractBaseClass language;

        public Menu()
        {
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH)
            {
                language = new English();
            }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE)
            {
                language = new Portuguese();
            }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE)
            {
                language = new Chinese();
            }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH)
            {
                language = new Spanish();
            }

            // Restores the remembered row before the list is built.
            CurrentSelectedVisibleItem = DefaultVisibleItem;
            SetMenuItems();
        }

        /// <summary>
        /// Two entries; OnRight identifies them by text, not by position.
        /// </summary>
        private void SetMenuItems()
        {
            hasSetVisibleItems = false;
            allItems = new string[] { language.SPECTROMETER_PIXEL_COEFFICIENTS
                                    , language.SPECTROMETER_DAC_OFFSET};
        }

        public override void OnLeft(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
            MenuController.Draw();
        }

        /// <summary>
        /// Callback for the DAC-offset prompt. With a value above 100 the value becomes the target
        /// count and the sweep below runs; otherwise the value itself is checked as an offset, so
        /// 0.45 is stored and applied while 50 or 0 returns false.
        /// </summary>
        public static bool UpdateSpectrometerDACOffset(Object value)
        {
            bool result = false;
            double reading = (double)value;
            if (reading > 100)
            {
                Core.Hardware.AnalogVoltage.Enable();
                System.Threading.Thread.Sleep(300);
                float avgCounts = (float)reading;
                // reading is cleared so it stays 0 unless the sweep converges; a sweep that
                // reaches 1.0 without converging therefore stores nothing.
                reading = 0;
                float incrementAmount = 0.01f;
                // The sweep starts at 0.001 and runs while the offset is below 1.0, in steps of
                // 0.01 until it gets near the target.
                float dacOffset = 0.001f;
                while (dacOffset < 1.0f)
                {
                    // The watchdog is reset on every pass because a full sweep takes many spectrum
                    // reads.
                    Core.Hardware.Watchdog.Reset();
                    Core.Hardware.Spectrometer.SetDAC(dacOffset);
                    Core.Hardware.Spectrometer.Read(10.0f, 10);
                    float lastDisplayedAverageAdcCount = 0.0f; // this is loop's last measured average adc count
                    uint j = 0;
                    for (; j < 256; ++j)
                    {
                        lastDisplayedAverageAdcCount += Core.Hardware.Spectrometer.LastSpectra[j];
                    }
                    // Mean of the first 256 pixels of the spectrum just read.
                    lastDisplayedAverageAdcCount /= 256;


                    // Gets 'close' on the first pass using this algorithm.
                    if (lastDisplayedAverageAdcCount > avgCounts - 5000 && lastDisplayedAverageAdcCount < avgCounts + 5000)
                    {
                        // Within 5000 counts of the target the step drops to 0.001 and stays fine
                        // for every later pass; for a target of 20000, an average of 17000
                        // switches to fine steps.
                        incrementAmount = 0.001f;
                    }

                    // Within 100 counts the current offset is accepted: for a target of 20000, an
                    // average of 19950 ends the sweep at this offset.
                    if (lastDisplayedAverageAdcCount > avgCounts - 100 && lastDisplayedAverageAdcCount < avgCounts + 100)
                    {
                        reading = dacOffset;
                        break;
                    }

                    // Min and max of the spectrum set the vertical scale of the progress plot
                    // drawn on each pass.
                    float[] minMax = MathUtils.MinMax(Core.Hardware.Spectrometer.LastSpectra);

                    Core.Utils.Drawing.ClearScreenBuffer(true);
                    Core.Screens.GenericMessage.DrawCentered(false, "Autocalibrating DAC Offset...");

                    Utils.DrawSpectra(2,
                                                    0,
                                                    28,
                                                    228,
                                                    Core.Hardware.Spectrometer.LastSpectra,
                                                    minMax[0],
                                                    minMax[1],
                                                    35,
                                                    180);

                    Core.Utils.TinyFont.DrawString("Trying: " + Core.Utils.StringUtils.Format(dacOffset, 3) + "  \\  " + "Avg Counts: " + Core.Utils.StringUtils.Format(lastDisplayedAverageAdcCount, 0), 5, 223, false);

                    Core.Hardware.Display.Update();
                    // The step is added only after drawing, so the display shows the offset that
                    // produced the plotted spectrum.
                    dacOffset += incrementAmount;
                }
            }

            // Only offsets strictly between 0 and 1 are stored, formatted to three places, and
            // then applied with SetDAC; anything else returns false.
            if (reading > 0 && reading < 1)
            {
                Core.Utils.Settings.Write("Device.Spectrometer.DACOffset",
                Core.Utils.StringUtils.Format((float)reading, 3));

                Core.Hardware.Spectrometer.Read(10.0f, 10);

                Core.Hardware.Spectrometer.SetDAC((float)reading);
                result = true;
            }

            return result;
        }

        public override void OnRight(string aCurrentMenuItemText)
        {
            // Stores the highlighted index so reopening this submenu selects the same entry.
            CurrentSelectedItem = MenuController.CurrentMenuItem;
            DefaultVisibleItem = CurrentSelectedItem;
            // MenuController items are 1-based, hence the minus one when indexing the array.
            if (mMenuItems[MenuController.CurrentMenuItem - 1].Equals(language.SPECTROMETER_PIXEL_COEFFICIENTS))
            {
                MenuController.Setup(new Menus.Setup.Advanced.Spectrometer.PixelCoefficients());
                MenuController.Draw();
            }
            else if (mMenuItems[MenuController.CurrentMenuItem - 1].Equals(language.SPECTROMETER_DAC_OFFSET))
            {
                TextPromptValue.ValueChanged valueChanged = new TextPromptValue.ValueChanged(Menu.UpdateSpectrometerDACOffset);
                TextPromptValue aTextPromptValue = new TextPromptValue(valueChanged);
                aTextPromptValue.Type = TextPromptValueType.Decimal_1;
                // Pre-fill uses the stored offset with default 0.5 and bounds 0.01 to 0.99.
                float dacOffset = Core.Utils.Settings.Read("Device.Spectrometer.DACOffset",
                                0.5f, 0.01f, 0.99f);
                GenericTextInput gti = new GenericTextInput("0123456789.".ToCharArray(),
                                        language.DAC_OFFSET_PROMPT,
                                        Core.Utils.StringUtils.Format(dacOffset, 3).ToCharArray(), aTextPromptValue,
                                        new Menus.Setup.Advanced.Spectrometer.Menu(), new Menus.Setup.Advanced.Spectrometer.Menu());
                MenuController.Setup(gti);
                gti.Draw(GenericDataInput.TextPromptDataType.Numeric);
            }
        }
    }
}
