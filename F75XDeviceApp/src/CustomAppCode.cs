/*
 * Runs an avocado dry-matter workflow on top of ChemometricsApp, filing measurements under lots of
 * the form \BINnnn\FRUITnnn\SIDEnnn. Before each scan, CollectRawSpectra advances
 * Options.DefaultLot with LotUtils.IncrementLot, using measurementsPerSide as the SIDE level's
 * maximum. After each save, SaveMeasurement adjusts measurementsPerSide from the standard
 * deviation of the side just measured. Those overrides and the keypad handler in SplashAppMenu all
 * redraw a splash screen that reads side, fruit and bin statistics from the lot folders on disk.
 * Options.DefaultLot and measurementsPerSide are shared across the menu, the measurement overrides
 * and the drawing code, which re-derives everything else from the folders each time.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

using Microsoft.SPOT;
using GHI.OSHW.Hardware;

using Core.Hardware;
using Core.Screens;
using Core.Utils;
using UI.Menus;
using Common;
using Core.UI;

namespace F75XDeviceApp
{
    public class CustomAppCode : ChemometricsApp
    {
        #region Private instance members.

        /// <summary>
        /// Lot incrementation maximums for BIN, FRUIT and SIDE. Init copies them into
        /// Options.IncrementationLogic_Maximums. measurementsPerSide is later rewritten by
        /// SaveMeasurement and the Left key, then copied into index 2 before each scan.
        /// </summary>
        public int fruitPerBin = 10;
        public int sidesPerFruit = 2;
        public int measurementsPerSide = 3;

        /// <summary>
        /// A side counts as done once it has at least minimumSideMeasurements records whose
        /// LotStats.SD is no greater than minimumSideVariance.
        /// </summary>
        private float minimumSideVariance = 1.0f;
        private int minimumSideMeasurements = 3;
        /// <summary>
        /// A side that reaches maximumSideMeasurements records without being done puts the splash
        /// screen into its error state and turns auto-repeat off.
        /// </summary>
        private int maximumSideMeasurements = 5;

        /// <summary>
        /// Box layout: each box is boxSize pixels with boxPadding between boxes, so they sit 22
        /// pixels apart. avocadosPerBin boxes in rows of boxesPerRow gives the fruit row two lines
        /// of five.
        /// </summary>
        private int boxesPerRow = 5;
        private int avocadosPerBin = 10;
        private int boxSize = 17;
        private int boxPadding = 5;

        /// <summary>
        /// When true, DrawAppSplashScreen sets the inherited RepeatMeasurement to true while a side
        /// has records but is not done, and to false otherwise.
        /// </summary>
        private bool AutoRepeatMeasurements = true;

        /// <summary>
        /// Keypad handler installed while the splash screen is shown. It exposes a single blank
        /// item, and each key either leaves for the main menu, steps the bin up or down, or removes
        /// the last measured side.
        /// </summary>
        public class SplashAppMenu : IMenu
        {
            #region Private instance members.

            string[] mMenuItems = { " " };

            #endregion

            #region Public Methods

            public int DefaultItem()
            {
                return 1;
            }

            public string[] MenuItems()
            {
                return mMenuItems;
            }

            /// <summary>
            /// Every branch returns or ends the method, so one key press takes one action; key
            /// codes other than the four arrows are ignored.
            /// </summary>
            public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
            {
                if (aKeyCode == KeyPad.KeyCode.Right)
                {
                    // This is how we exit, for now..
                    MenuController.Setup(new MainMenu());
                    MenuController.Draw();
                    return;
                }

                // Up moves to the next bin and restarts at its first fruit and side. For example,
                // a BIN portion of 004 makes the lot \BIN005\FRUIT001\SIDE001, and then the splash
                // is redrawn for that bin.
                if (aKeyCode == KeyPad.KeyCode.Up)
                {
                    CustomAppCode app = (CustomAppCode)Core.Environment.CurrentApp;

                    string binNumberString = LotUtils.GetIncrementingPortion(app.Options.DefaultLot, "BIN");

                    app.Options.DefaultLot = "\\BIN" +
                        StringUtils.ZeroPadString(int.Parse(binNumberString) + 1, 3) +
                        "\\FRUIT001\\SIDE001";

                    // SetupSplashScreen() scans the new bin for its highest existing fruit and
                    // side folder, and may replace this default lot with it.
                    app.SetupSplashScreen();
                    return;
                }

                // Down mirrors Up with the bin number decreased by one.
                if (aKeyCode == KeyPad.KeyCode.Down)
                {
                    CustomAppCode app = (CustomAppCode)Core.Environment.CurrentApp;

                    string binNumberString = LotUtils.GetIncrementingPortion(app.Options.DefaultLot, "BIN");

                    app.Options.DefaultLot = "\\BIN" +
                        StringUtils.ZeroPadString(int.Parse(binNumberString) - 1, 3) +
                        "\\FRUIT001\\SIDE001";

                    app.SetupSplashScreen();
                    return;
                }

                // Left removes the most recently measured side of the current fruit. It deletes
                // side B's folder if that side has records, otherwise side A's, but only when side
                // A has records at all.
                if (aKeyCode == KeyPad.KeyCode.Left)
                {
                    GenericMessage.DrawCentered("Processing...", false);

                    CustomAppCode app = (CustomAppCode)Core.Environment.CurrentApp;

                    string binNumberString = LotUtils.GetIncrementingPortion(app.Options.DefaultLot, "BIN");
                    string fruitNumberString = LotUtils.GetIncrementingPortion(app.Options.DefaultLot, "FRUIT");

                    string lotString = "\\BIN" +
                        StringUtils.ZeroPadString(int.Parse(binNumberString), 3) +
                        "\\FRUIT" +
                        StringUtils.ZeroPadString(int.Parse(fruitNumberString), 3);

                    string sideALot = LotUtils.GetFullLotPath("\\BIN" +
                        StringUtils.ZeroPadString(int.Parse(binNumberString), 3) +
                        "\\FRUIT" +
                        StringUtils.ZeroPadString(int.Parse(fruitNumberString), 3) +
                        "\\SIDE001");

                    string sideBLot = LotUtils.GetFullLotPath("\\BIN" +
                        StringUtils.ZeroPadString(int.Parse(binNumberString), 3) +
                        "\\FRUIT" +
                        StringUtils.ZeroPadString(int.Parse(fruitNumberString), 3) +
                        "\\SIDE002");

                    // With no side A records, nothing is deleted and only the screen is redrawn.
                    LotUtils.LotStats statsLotA = LotUtils.GetStats(sideALot, 1, false);

                    if (statsLotA.RecordCount > 0)
                    {
                        LotUtils.LotStats statsLotB = LotUtils.GetStats(sideBLot, 1, false);

                        if (statsLotB.RecordCount > 0)
                        {
                            GenericMessage.DrawCentered("Removing Side B...", false);

                            app.DeleteLot(sideBLot);

                            app.Options.DefaultLot = lotString + "\\SIDE002";
                        }
                        else
                        {
                            GenericMessage.DrawCentered("Removing Side A...", false);

                            app.DeleteLot(sideALot);

                            app.Options.DefaultLot = lotString + "\\SIDE001";
                        }

                        // measurementsPerSide goes back to 3, the value Init starts from, dropping
                        // any extra measurements SaveMeasurement added for the removed side.
                        app.measurementsPerSide = 3;
                    }

                    app.SetupSplashScreen();
                }
            }
            #endregion

        }

        #endregion

        #region Overridden methods.

        /// <summary>
        /// The keypad handler is installed before drawing, so keys pressed on the splash reach
        /// SplashAppMenu.
        /// </summary>
        public override void ShowSplashScreen()
        {
            MenuController.Setup(new SplashAppMenu());

            SetupSplashScreen();
        }

        /// <summary>
        /// Defaults start at bin 1, fruit 1, side 1. The maximums array is built from the fields at
        /// this point, so later changes to fruitPerBin or sidesPerFruit have no effect until Init
        /// runs again. Only the SIDE entry is refreshed, in CollectRawSpectra.
        /// </summary>
        public override void Init()
        {
            base.Init();

            Options.DefaultLot = "\\BIN001\\FRUIT001\\SIDE001";
            Options.DefaultTags = "#MySample #NewUser";
            Options.SampleScansToAverage = 32;
            Options.ReferenceScansToAverage = 32;
            Options.SampleIntegrationTime = 10;
            Options.ReferenceIntegrationTime = 10;
            Options.EstimateReferenceDarkSpectra = true;
            Options.EstimateSpecimenDarkSpectra = true;
            DisplayMeasurementWhileSaving = false;

            Options.IncrementationLogic_Lots = new string[] { "BIN", "FRUIT", "SIDE" };
            Options.IncrementationLogic_Maximums = new int[] { fruitPerBin, sidesPerFruit, measurementsPerSide };
        }

        /// <summary>
        /// The acquisition settings are reapplied after base.LoadOptions, so stored scan counts,
        /// integration times and dark estimation flags give way to the same fixed values Init sets;
        /// lot and tags are not touched here.
        /// </summary>
        public override void LoadOptions()
        {
            base.LoadOptions();

            Options.SampleScansToAverage = 32;
            Options.ReferenceScansToAverage = 32;
            Options.SampleIntegrationTime = 10;
            Options.ReferenceIntegrationTime = 10;
            Options.EstimateReferenceDarkSpectra = true;
            Options.EstimateSpecimenDarkSpectra = true;
        }

        /// <summary>
        /// Draws the model name, ID, build date and a fixed description into the buffer, then
        /// pushes the buffer to the display.
        /// </summary>
        public override void ShowNotes()
        {
            Drawing.ClearScreenBuffer(true);

            SmallFont.DrawString(Name, 5, 10, false);
            TinyFont.DrawString("ID:" + ID, 10, 40, false);
            TinyFont.DrawString("Modified:" + BuildDate.ToString("MM/dd/yyyy HH:mm:ss"), 10, 60, false);

            TinyFont.DrawString("Notes:", 10, 95, false);
            TinyFont.DrawString("This model was created by Synolin Instruments.  It is used to", 15, 120, false);
            TinyFont.DrawString("predict using chemometric models.", 15, 140, false);

            SmallFont.DrawString("Press any key to continue...", 5, 210, false);

            Core.Hardware.Display.Update(Core.Hardware.Display.Buffer);
        }

        /// <summary>
        /// Before each scan, the SIDE maximum is refreshed from measurementsPerSide, so an extra
        /// measurement requested by SaveMeasurement changes how LotUtils.IncrementLot advances the
        /// lot. The advanced lot is stored back into Options so the next scan continues from it.
        /// </summary>
        public override bool CollectRawSpectra(Measurement aMeasurement)
        {
            Options.IncrementationLogic_Maximums[2] = measurementsPerSide;

            Options.DefaultLot = LotUtils.IncrementLot(Options.DefaultLot, Options.IncrementationLogic_Lots, Options.IncrementationLogic_Maximums);

            aMeasurement.Lot = Options.DefaultLot;

            // The filename is taken before collection so its folder can drive a preview splash
            // (aPreview true), which marks the in-progress box while the base class collects the
            // spectra.
            aMeasurement.Filename = LotUtils.GetNextMeasurementFilename(aMeasurement.Lot);

            string measurementFolder = Path.GetDirectoryName(aMeasurement.Filename);

            SetupSplashScreen((AppMeasurement)aMeasurement, measurementFolder, true);

            return base.CollectRawSpectra(aMeasurement);
        }

        /// <summary>
        /// Runs after the base save, so the new record is included in the folder stats. With the
        /// defaults, a side with 3 records and SD 0.6 resets measurementsPerSide to 3; with SD 1.4
        /// it becomes 4, then 5 after a fourth high-spread record. Fewer than 3 records always
        /// resets it to 3.
        /// </summary>
        public override void SaveMeasurement(Measurement aMeasurement)
        {
            base.SaveMeasurement(aMeasurement);

            string measurementFolder = Path.GetDirectoryName(aMeasurement.Filename);

            LotUtils.LotStats stats = LotUtils.GetStats(measurementFolder, 1, false);

            if (stats.RecordCount >= minimumSideMeasurements)
            {
                if (stats.SD < minimumSideVariance)
                {
                    measurementsPerSide = minimumSideMeasurements;
                }
                else
                {
                    measurementsPerSide++;
                }
            }
            else
            {
                measurementsPerSide = minimumSideMeasurements;
            }

            MenuController.Setup(new SplashAppMenu());

            SetupSplashScreen((AppMeasurement)aMeasurement, measurementFolder, false);
        }

        #endregion

        /// <summary>
        /// Finds the furthest-progressed lot in the current bin by walking fruit numbers from
        /// avocadosPerBin down to 1, trying side 2 before side 1 within each. The first existing
        /// folder becomes Options.DefaultLot and is drawn. For example, if FRUIT004\SIDE001 exists
        /// but neither FRUIT004\SIDE002 nor any higher fruit does, the default becomes
        /// \BINnnn\FRUIT004\SIDE001.
        /// </summary>
        public void SetupSplashScreen()
        {
            string tmpSampleLot = Options.DefaultLot;

            int binNumber = int.Parse(LotUtils.GetIncrementingPortion(Options.DefaultLot, "BIN"));

            for (int avocadoNumber = avocadosPerBin; avocadoNumber > 0; avocadoNumber--)
            {
                for (int sideNumber = 2; sideNumber > 0; sideNumber--)
                {
                    Options.DefaultLot = "\\BIN" +
                        StringUtils.ZeroPadString(binNumber, 3) +
                        "\\FRUIT" +
                        StringUtils.ZeroPadString(avocadoNumber, 3) +
                        "\\SIDE" +
                        StringUtils.ZeroPadString(sideNumber, 3);

                    if (Directory.Exists(LotUtils.GetFullLotPath(Options.DefaultLot)))
                    {
                        SetupSplashScreen(null, LotUtils.GetFullLotPath(Options.DefaultLot), false);
                        return;
                    }
                }
            }

            // When no folder is found, the original lot's path is drawn, but Options.DefaultLot
            // stays at the last value tried: FRUIT001\SIDE001 of the same bin.
            SetupSplashScreen(null, LotUtils.GetFullLotPath(tmpSampleLot), false);
        }

        /// <summary>
        /// Gathers statistics around aMeasurementFolder, whose parent lot is the fruit folder and
        /// whose grandparent is the bin folder. Each level is read only if its folder exists, so
        /// missing levels show as zero counts and values. Returns true when both sides are done.
        /// </summary>
        public bool SetupSplashScreen(AppMeasurement measurement, string aMeasurementFolder, bool aPreview)
        {
            int sideA_Count = 0;
            float sideA_DM = 0.0f;
            float sideA_Variance = 0.0f;
            int sideB_Count = 0;
            float sideB_DM = 0.0f;
            float sideB_Variance = 0.0f;
            float avocado_DM = 0.0f;
            float avocado_Variance = 0.0f;
            int total_Count = 0;
            float total_DM = 0.0f;
            float total_Variance = 0.0f;

            bool sideADone = false;
            bool sideBDone = false;
            bool fruitDone = false;

            string avocadoFolder = LotUtils.GetParentLot(aMeasurementFolder);
            string binFolder = LotUtils.GetParentLot(avocadoFolder);
            // The side folder paths are formed by appending directly to the fruit folder path
            // returned by GetParentLot.
            string sideAFolder = avocadoFolder + "SIDE001\\";
            string sideBFolder = avocadoFolder + "SIDE002\\";

            if (Directory.Exists(binFolder))
            {
                LotUtils.LotStats stats_bin = LotUtils.GetStats(binFolder, 1, false);

                // The fruit count is the number of subfolders in the bin, so a fruit whose folder
                // exists but has no records still counts. The bin average and SD come from
                // LotUtils.GetStats on the bin folder.
                total_Count = Directory.GetDirectories(binFolder).Length;
                total_DM = stats_bin.Avg;
                total_Variance = stats_bin.SD;
            }

            if (Directory.Exists(avocadoFolder))
            {
                LotUtils.LotStats stats_avocado = LotUtils.GetStats(avocadoFolder, 1, false);

                avocado_DM = stats_avocado.Avg;
                avocado_Variance = stats_avocado.SD;
            }

            if (Directory.Exists(sideAFolder))
            {
                LotUtils.LotStats stats_sideA = LotUtils.GetStats(sideAFolder, 1, false);

                sideA_Count = stats_sideA.RecordCount;
                sideA_DM = stats_sideA.Avg;
                sideA_Variance = stats_sideA.SD;
            }

            if (Directory.Exists(sideBFolder))
            {
                LotUtils.LotStats stats_sideB = LotUtils.GetStats(sideBFolder, 1, false);

                sideB_Count = stats_sideB.RecordCount;
                sideB_DM = stats_sideB.Avg;
                sideB_Variance = stats_sideB.SD;
            }

            // For example, 3 records with SD 1.0 make a side done, while 3 records with SD 1.2 do
            // not. SaveMeasurement compares with < instead, so at exactly 1.0 it still raises
            // measurementsPerSide.
            sideADone = sideA_Count >= minimumSideMeasurements && sideA_Variance <= minimumSideVariance;
            sideBDone = sideB_Count >= minimumSideMeasurements && sideB_Variance <= minimumSideVariance;
            fruitDone = sideADone && sideBDone;

            DrawAppSplashScreen(measurement, aMeasurementFolder,
                sideADone, sideA_Count, sideA_DM, sideA_Variance,
                sideBDone, sideB_Count, sideB_DM, sideB_Variance,
                fruitDone, avocado_DM, avocado_Variance,
                total_Count, total_DM, total_Variance, aPreview
                );

            return sideADone && sideBDone;
        }

        /// <summary>
        /// Draws a white left panel with side and fruit progress in black. The right side gets the
        /// bin name and one status block (error, bin result, wait or empty), then the battery
        /// gauge. Everything reaches the display in a single update at the end, and
        /// RepeatMeasurement is set along the way.
        /// </summary>
        public void DrawAppSplashScreen(
            AppMeasurement measurement, string aMeasurementFolder,
            bool sideADone, int sideA_Count, float sideA_DM, float sideA_Variance,
            bool sideBDone, int sideB_Count, float sideB_DM, float sideB_Variance,
            bool fruitDone, float avocado_DM, float avocado_Variance,
            int total_Count, float total_DM, float total_Variance, bool aPreview
                )
        {
            // drawNumberInBox is fixed to true, so a finished side is drawn as one row with a
            // filled box per record; a side that took four measurements shows 4 filled boxes.
            bool blackBackground = true;
            bool drawNumberInBox = true;
            Drawing.ClearScreenBuffer(blackBackground != true);
            Drawing.DrawRectangle(0, 0, 175, 240, true, Drawing.PixelColor.White);

            SmallFont.DrawString("Side A", 12, 6, false);
            if (sideADone)
            {
                if (drawNumberInBox)
                {
                    DrawBoxes(boxPadding, boxSize, 13, 56, sideA_Count, sideA_Count, sideA_Count, false);
                }
                else
                {
                    DrawBoxes(boxPadding, boxSize, 13, 56, boxesPerRow, boxesPerRow, boxesPerRow, false);
                }
            }
            else
            {
                // An unfinished side shows its record count as filled boxes out of boxesPerRow,
                // and in preview the next box gets the in-progress pattern. For example, 2 records
                // give two filled, one partial and two empty boxes.
                DrawBoxes(boxPadding, boxSize, 13, 56, sideA_Count, boxesPerRow, boxesPerRow, aPreview);
            }

            if (sideA_Count > 0)
            {
                SmallFont.DrawString(StringUtils.Format(sideA_DM, 1) + "%", 13, 30, false);

                if (sideA_Variance > 0.0f)
                {
                    // The ± sign sits between the average and the SD, drawn in black because the
                    // left panel is white.
                    DrawPlusOrMinus(90, 35, 12, 2, true);
                    SmallFont.DrawString(StringUtils.Format(sideA_Variance, 1), 105, 30, false);
                }
            }
            else SmallFont.DrawString("Not Measured", 13, 30, false);

            SmallFont.DrawString("Side B", 12, 76, false);
            if (sideBDone)
            {
                if (drawNumberInBox)
                {
                    DrawBoxes(boxPadding, boxSize, 13, 126, sideB_Count, sideB_Count, sideB_Count, false);
                }
                else
                {
                    DrawBoxes(boxPadding, boxSize, 13, 126, boxesPerRow, boxesPerRow, boxesPerRow, false);
                }
            }
            else if (!sideADone) DrawBoxes(boxPadding, boxSize, 13, 126, 0, boxesPerRow, boxesPerRow, false);
            else DrawBoxes(boxPadding, boxSize, 13, 126, sideB_Count, boxesPerRow, boxesPerRow, aPreview);

            if (sideB_Count > 0)
            {
                SmallFont.DrawString(StringUtils.Format(sideB_DM, 1) + "%", 13, 100, false);

                if (sideB_Variance > 0.0f)
                {
                    DrawPlusOrMinus(90, 105, 12, 2, true);
                    SmallFont.DrawString(StringUtils.Format(sideB_Variance, 1), 105, 100, false);
                }
            }
            else SmallFont.DrawString("Not Measured", 13, 100, false);

            // Repeat is requested while either side has records but is not done; the error check
            // further down can clear it again in the same call.
            if (AutoRepeatMeasurements)
            {
                if (sideA_Count > 0 && !sideADone)
                {
                    RepeatMeasurement = true;
                }
                else if (sideB_Count > 0 && !sideBDone)
                {
                    RepeatMeasurement = true;
                }
                else
                {
                    RepeatMeasurement = false;
                }
            }

            SmallFont.DrawString("Avocado", 12, 146, false);

            // Unless the fruit is done, or no side is measured outside preview, total_Count
            // already includes the current fruit's folder. In that case one fewer box is filled
            // and that box gets the in-progress pattern: 3 fruit folders with fruit 3 half
            // measured give 2 filled, 1 partial and 7 empty boxes.
            if (total_Count == 0)
            {
                DrawBoxes(boxPadding, boxSize, 13, 196, 0, avocadosPerBin, boxesPerRow, fruitDone ? false : aPreview);
            }
            else
            {
                if (fruitDone || ((sideA_Count == 0 && sideB_Count == 0) && !aPreview))
                {
                    DrawBoxes(boxPadding, boxSize, 13, 196, total_Count, avocadosPerBin, boxesPerRow, false);
                }
                else
                {
                    DrawBoxes(boxPadding, boxSize, 13, 196, total_Count - 1, avocadosPerBin, boxesPerRow, true);
                }
            }

            if (total_Count > 0)
            {
                SmallFont.DrawString(StringUtils.Format(avocado_DM, 1) + "%", 13, 170, false);
                if (avocado_Variance > 0.0f)
                {
                    DrawPlusOrMinus(90, 175, 12, 2, true);
                    SmallFont.DrawString(StringUtils.Format(avocado_Variance, 1), 105, 170, false);
                }
            }

            // The bin label is the first segment of the lot path relative to the lot root, drawn
            // in white on the right half.
            string relativeLotPath = LotUtils.GetRelativeLotPath(aMeasurementFolder);

            string binNumber = relativeLotPath.Split('\\')[0];

            SmallFont.DrawString("\\" + binNumber.ToUpper(), 197, 50, true);

            // The error state takes precedence over the other status blocks. A side at
            // maximumSideMeasurements records that is still not done clears RepeatMeasurement and
            // tells the user to remove the side, which the Left key in SplashAppMenu does.
            if ((sideA_Count >= maximumSideMeasurements && !sideADone) ||
                (sideB_Count >= maximumSideMeasurements && !sideBDone))
            {
                RepeatMeasurement = false;

                LargeFont.DrawString("Error", 192, 70, true);
                SmallFont.DrawString("Side Variation >2%", 197, 145, true);
                SmallFont.DrawString("Remove side and", 197, 175, true);
                SmallFont.DrawString("retry or select", 197, 195, true);
                SmallFont.DrawString("a new bin.", 197, 215, true);
            }

            else if (sideA_Count > 0)
            {
                LargeFont.DrawString(StringUtils.Format(total_DM, 1) + "%", 192, 70, true);
                SmallFont.DrawString("Bin Dry Matter", 197, 135, true);

                if (total_Variance > 0.0f)
                {
                    DrawPlusOrMinus(197, 170, 12, 2, false);
                    SmallFont.DrawString(StringUtils.Format(total_Variance, 1), 212, 165, true);

                    // The bin result is flagged when its SD exceeds three quarters of the side
                    // threshold, which is 0.75 with the defaults.
                    if (total_Variance > (minimumSideVariance * 0.75f))
                    {
                        SmallFont.DrawString("HIGH VARIANCE", 197, 135, true);
                    }
                }
            }
            else if (aPreview)
            {
                LargeFont.DrawString("Wait...", 192, 70, true);
                SmallFont.DrawString("Keep instrument", 197, 145, true);
                SmallFont.DrawString("and avocado", 197, 165, true);
                SmallFont.DrawString("steady.", 197, 185, true);
            }
            else
            {
                LargeFont.DrawString("Empty", 192, 70, true);
                SmallFont.DrawString("Measure the ventral", 197, 145, true);
                SmallFont.DrawString("and dorsal sides", 197, 165, true);
                SmallFont.DrawString("of 10 avocados", 197, 185, true);
                SmallFont.DrawString("to fill bin.", 197, 205, true);
            }

            UpdateBatteryLevel(true);

            Core.Hardware.Display.Update(Core.Hardware.Display.Buffer);
        }

        /// <summary>
        /// Lays out totalSquares squares left to right, wrapping after squareColumns, with each
        /// step squareSize plus padding. With 17 and 5 in rows of 5, the seventh square lands at x
        /// offset + 22, y offset + 22. Squares before solidSquares are filled, the one at
        /// solidSquares gets the in-progress pattern when drawIncomplete is set, and the rest are
        /// outlines. If solidSquares is not below totalSquares, no partial square appears.
        /// </summary>
        private void DrawBoxes(int paddingBetweenSquares, int squareSize, int squareOffsetX, int squareOffsetY,
            int solidSquares, int totalSquares, int squareColumns, bool drawIncomplete)
        {
            int squareCount = 0;
            int row = 0;

            for (int x = 0; x < totalSquares; x++)
            {
                if (squareCount == squareColumns) { row++; squareCount = 0; }

                int xOffset = squareOffsetX + ((squareSize + paddingBetweenSquares) * squareCount);
                int yOffset = squareOffsetY + ((squareSize + paddingBetweenSquares) * row);

                if (drawIncomplete && x == solidSquares)
                {
                    // The in-progress square is an outline with a filled top-left quarter, plus
                    // two smaller blocks: one to its right along the top edge and one below it
                    // along the left edge. With size 17, these are 8 and 4 pixels wide.
                    Drawing.DrawRectangle(xOffset, yOffset, squareSize, squareSize, false, Drawing.PixelColor.Black);
                    Drawing.DrawRectangle(xOffset + (int)(squareSize * 0.50f), yOffset, (int)(squareSize * 0.25f), (int)(squareSize * 0.25f), true, Drawing.PixelColor.Black);
                    Drawing.DrawRectangle(xOffset, yOffset, (int)(squareSize * 0.50f), (int)(squareSize * 0.50f), true, Drawing.PixelColor.Black);
                    Drawing.DrawRectangle(xOffset, yOffset + (int)(squareSize * 0.50f), (int)(squareSize * 0.25f), (int)(squareSize * 0.25f), true, Drawing.PixelColor.Black);
                }
                else if (x < solidSquares)
                {
                    Drawing.DrawRectangle(xOffset, yOffset, squareSize, squareSize, true, Drawing.PixelColor.Black);
                }
                else
                {
                    Drawing.DrawRectangle(xOffset, yOffset, squareSize, squareSize, false, Drawing.PixelColor.Black);
                }

                squareCount++;
            }
        }

        /// <summary>
        /// Draws a plus inside an aWidth square from one vertical and one horizontal bar centred in
        /// it, then a minus bar 2 pixels below the square. With aX 90, aWidth 12 and thickness 2,
        /// the vertical bar starts at x 95. The black flag only picks the colour.
        /// </summary>
        private void DrawPlusOrMinus(int aX, int aY, int aWidth, int thickness, bool black)
        {
            if (!black)
            {
                Drawing.DrawRectangle((int)(aX + (aWidth / 2f) - (thickness / 2f)), aY, thickness, aWidth, true, Drawing.PixelColor.White);
                Drawing.DrawRectangle(aX, (int)(aY + (aWidth / 2f) - (thickness / 2f)), aWidth, thickness, true, Drawing.PixelColor.White);

                Drawing.DrawRectangle(aX, aY + aWidth + 2, aWidth, thickness, true, Drawing.PixelColor.White);
            }
            else
            {
                Drawing.DrawRectangle((int)(aX + (aWidth / 2f) - (thickness / 2f)), aY, thickness, aWidth, true, Drawing.PixelColor.Black);
                Drawing.DrawRectangle(aX, (int)(aY + (aWidth / 2f) - (thickness / 2f)), aWidth, thickness, true, Drawing.PixelColor.Black);
                Drawing.DrawRectangle(aX, aY + aWidth + 2, aWidth, thickness, true, Drawing.PixelColor.Black);
            }
        }

        /// <summary>
        /// Draws a battery icon at the top right (outline, white interior, a black fill
        /// proportional to the level, a terminal nub), then the percentage. aUpdateBattery chooses
        /// a fresh Battery.Update reading over the cached Battery.Capacity.
        /// </summary>
        public void UpdateBatteryLevel(bool aUpdateBattery)
        {
            double currentLevel;

            if (aUpdateBattery) currentLevel = Battery.Update();
            else currentLevel = Battery.Capacity;

            Drawing.DrawRectangle(335, 6, 22, 12, false, Drawing.PixelColor.White);
            Drawing.DrawRectangle(337, 8, 18, 8, true, Drawing.PixelColor.White);

            int maxWidth = 18;
            int minWidth = 1;

            // The fill is 1 + level * 17/100, clamped to at least 1, plus one more pixel. At 50
            // percent that is 1 + 8.5 = 9.5, truncated to 9, giving 10 pixels.
            int currentWidth = 1 + Math.Max(Math.Min((int)(minWidth + (((maxWidth - minWidth) / 100f) * currentLevel)), 100), 1);

            Drawing.DrawRectangle(337, 8, currentWidth, 8, true, Drawing.PixelColor.Black);
            Drawing.DrawRectangle(357, 8, 2, 8, false, Drawing.PixelColor.White);

            // The label is capped at 99, so at most two digits are drawn.
            if (currentLevel >= 100) currentLevel = 99;

            TinyFont.DrawString(ref Core.Hardware.Display.Buffer, (int)currentLevel + "%", 365, 5, true);
        }

        /// <summary>
        /// This override and the three after it only call the base implementation, so spectra
        /// building, predictions and text output behave as in ChemometricsApp.
        /// </summary>
        public override void BuildSpectra(Measurement aMeasurement)
        {
            base.BuildSpectra(aMeasurement);
        }

        public override void SetPredictions(Measurement aMeasurement)
        {
            base.SetPredictions(aMeasurement);
        }

        public override void WriteTextFileHeader(Measurement aMeasurement, TextWriter tr)
        {
            base.WriteTextFileHeader(aMeasurement, tr);
        }

        public override void WriteTextFileEntry(Measurement aMeasurement, TextWriter tr)
        {
            base.WriteTextFileEntry(aMeasurement, tr);
        }
    }
}
