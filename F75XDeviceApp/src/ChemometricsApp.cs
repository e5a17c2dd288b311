/*
 * Runs each configured prediction model against collected spectra, shows per-measurement and
 * per-lot prediction screens, and writes tab-separated text output for a chemometrics device app.
 * CollectRawSpectra defers to the base collection, then SetPredictions fills the measurement's
 * name and value arrays in Models order. SaveMeasurement can first draw the measurement with a
 * record pair of 0 and 0, which shows "Saving...", then hands off to the base save and records the
 * default lot. Both display methods pick one of three layouts from Models.Length, with matching
 * coordinates, so a lot screen and a measurement screen line up. The header and entry writers walk
 * Models in the same order, so their columns stay aligned.
 */
using System;
using System.IO;

using Microsoft.SPOT;

using Core;
using Core.Utils;

namespace F75XDeviceApp
{
    public class ChemometricsApp : F75XApp
    {
        /// <summary>
        /// When true, SaveMeasurement draws the measurement before the base save, passing 0 and 0
        /// as record number and count so the top right reads "Saving...".
        /// </summary>
        protected bool DisplayMeasurementWhileSaving = true;

        public ChemometricsApp()
        {
            BootText = "";
            Name = "ChemometricsApp v1.0";
            TextOutputFile = "ChemometricsAppLog.txt";
            // Fixed identifier built from a 16-byte array; ShowNotes prints it on the notes
            // screen.
            ID = new Guid(new byte[] { 0xEC, 0xAB, 0x30, 0xB1, 0xAB, 0x61, 0x01, 0x18, 0xB1, 0x0C, 0x26, 0x22, 0x73, 0x04, 0x0C, 0x10 });

            // These are static assignments made during construction, so the data, options and
            // archive folders are already set before Init or any other instance method runs.
            LotUtils.Root = "\\SD\\Apps\\ChemometricsApp\\Data\\";
            Core.Environment.SettingsFolder = "\\SD\\Apps\\ChemometricsApp\\Options\\";
            Core.Environment.ArchiveFolder = "\\SD\\Apps\\ChemometricsApp\\Archive\\";
        }
        
        public override void Init()
        {
            base.Init();
            // Runs only after the base initialisation has finished, and receives this app
            // instance.
            GeneratedCode.Init(this);
        }

        public override void SaveOptions()
        {
            // Adds no behaviour beyond the base call.
            base.SaveOptions();
        }

        public override void LoadOptions()
        {
            base.LoadOptions();
        }

        public override void ShowNotes()
        {
            // Draws a fixed information screen into the buffer, and nothing is shown until the
            // Display.Update call at the end pushes the buffer out.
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
        /// Lot statistics are read per model through LotUtils.GetStats: index 0 supplies the record
        /// count, and model k is read from index k+1.
        /// </summary>
        public override void DisplayLot(string aFullLotPath, int aCurrentLotNo, int aTotalLotCount)
        {
            LotUtils.LotStats ls = LotUtils.GetStats(aFullLotPath, 0, false);
            bool invert = false;

            Drawing.ClearScreenBuffer(!invert);

            // A lot at the root has an empty parent, so a backslash is shown instead of a blank
            // line.
            string parentLot = LotUtils.GetParentLot(LotUtils.GetRelativeLotPath(aFullLotPath));
            if (parentLot == "")
            {
                parentLot = "\\";
            }
            string lotName = System.IO.Path.GetFileName(aFullLotPath);
            string measurementsInLot = ls.RecordCount.ToString();

            // Both names are cut with an ellipsis to a width of 380 so they fit left of the
            // counter and scrollbar.
            parentLot = FontUtils.AddEllipseToEndOfString(FontUtils.FontSize.Small, parentLot, 380);
            lotName = FontUtils.AddEllipseToEndOfString(FontUtils.FontSize.Large, lotName, 380);

            ///////////////////
            // labels
            LargeFont.DrawString(lotName, 5, 20, invert);
            SmallFont.DrawString(parentLot, 7, 5, invert);
            TinyFont.DrawString(ls.RecordCount.ToString() + " Measurements in lot", 10, 85, invert);
            
            // one or two predictions
            if (Models.Length <= 2)
            {
                // placements should match with those down in Display Measurement
                int[] namePositions = new int[] { 15, 200 };
                // Values start 3 to the left of their labels, the same offsets DisplayMeasurement
                // uses for the large-font values.
                int[] valuePositions = new int[] { 12, 197 };

                for (int k = 0; k < Models.Length; k++)
                {
                    LotUtils.LotStats lsPrediction = LotUtils.GetStats(aFullLotPath, k + 1, false);
                    // Lot averages and SDs always use one decimal, unlike DisplayMeasurement,
                    // which uses each model's DisplayFormatDecimalPrecision.
                    string predictionAverage = StringUtils.Format(lsPrediction.Avg, 1);
                    string predictionSD = StringUtils.Format(lsPrediction.SD, 1);
                    string predictionName = Models[k].PredictionName;

                    // average
                    LargeFont.DrawString(predictionAverage, valuePositions[k], 142, invert);

                    // SD
                    SmallFont.DrawString("SD: " + predictionSD, namePositions[k], 205, invert);

                    // name
                    SmallFont.DrawString("Avg " + predictionName, namePositions[k], 124, invert);                        
                }
            }
                // 3-4 predictions
            else if (Models.Length <= 4)
            {
                // headers
                TinyFont.DrawString("Avg", 235, 112, invert);
                TinyFont.DrawString("SD", 315, 112, invert);

                for (int k = 0; k < Models.Length; k++)
                {
                    // Rows are 27 apart starting at 128, so the fourth model (k = 3) lands at 209.
                    LotUtils.LotStats lsPrediction = LotUtils.GetStats(aFullLotPath, k + 1, false);
                    string predictionAverage = StringUtils.Format(lsPrediction.Avg, 1);
                    string predictionSD = StringUtils.Format(lsPrediction.SD, 1);
                    string predictionName = Models[k].PredictionName;

                    // name
                    SmallFont.DrawString(predictionName, 12, 128 + 27 * k, invert);

                    // average
                    SmallFont.DrawString(predictionAverage, 235, 128 + 27 * k, invert);

                    // SD
                    SmallFont.DrawString(predictionSD, 315, 128 + 27 * k, invert);
                }
            }
            // more than 4 (up to 6 on the left, up to 7 more on the right)
            else if (Models.Length > 4)
            {
                TinyFont.DrawString("Avg", 104, 115, invert);
                TinyFont.DrawString("SD", 154, 115, invert);

                // The left column is capped at 6 rows, 18 apart from 132, so k = 5 is drawn at
                // 222.
                for (int k = 0; k < (Models.Length > 6 ? 6 : Models.Length); k++)
                {
                    LotUtils.LotStats lsPrediction = LotUtils.GetStats(aFullLotPath, k + 1, false);
                    string predictionAverage = StringUtils.Format(lsPrediction.Avg, 1);
                    string predictionSD = StringUtils.Format(lsPrediction.SD, 1);
                    string predictionName = Models[k].PredictionName;

                    // name
                    TinyFont.DrawString(predictionName, 12, 132 + 18 * k, invert);

                    // average
                    TinyFont.DrawString(predictionAverage, 104, 132 + 18 * k, invert);

                    // SD
                    TinyFont.DrawString(predictionSD, 154, 132 + 18 * k, invert);
                }

                // Right-hand headers appear only when a seventh model exists to fill that column.
                if (Models.Length > 6)
                {
                    TinyFont.DrawString("Avg", 297, 115, invert);
                    TinyFont.DrawString("SD", 347, 115, invert);
                }

                // The right column holds models 6 to 12, so at most 13 models are drawn; with 15
                // models, entries 13 and 14 are not shown.
                for (int k = 6; k < (Models.Length > 13 ? 13 : Models.Length); k++)
                {
                    LotUtils.LotStats lsPrediction = LotUtils.GetStats(aFullLotPath, k + 1, false);
                    string predictionAverage = StringUtils.Format(lsPrediction.Avg, 1);
                    string predictionSD = StringUtils.Format(lsPrediction.SD, 1);
                    // Only right-column names are cut to width 85, so they do not run into the Avg
                    // column at 297.
                    string predictionName = FontUtils.AddEllipseToEndOfString(FontUtils.FontSize.Tiny, Models[k].PredictionName, 85);

                    // name
                    TinyFont.DrawString(predictionName, 205, 132 + 18 * (k-6), invert);

                    // average
                    TinyFont.DrawString(predictionAverage, 297, 132 + 18 * (k - 6), invert);

                    // SD
                    TinyFont.DrawString(predictionSD, 347, 132 + 18 * (k - 6), invert);
                }
            }

            // scrollbar
            int rightSide = 391;
            // The counter is right-aligned against 391 with a 5 margin: a text width of 40 puts it
            // at x = 346.
            if (aTotalLotCount > 0)
            {
                string result = aCurrentLotNo + " of " + aTotalLotCount;
                int textWidth = FontUtils.MeasureString(FontUtils.FontSize.Tiny, result);
                TinyFont.DrawString(result, rightSide - (textWidth + 5), 5, invert);
            }

            Drawing.DrawVerticalScrollbar(aTotalLotCount, aCurrentLotNo, false);
        
            Core.Hardware.Display.Update(Core.Hardware.Display.Buffer);
        }

        public override void DisplayMeasurement(string aMeasurementFile, int aRecordNumber, int aRecordCount)
        {
            AppMeasurement measurement = new AppMeasurement();
            // Reads the whole file into memory before deserialising, and takes the relative lot
            // from the file's folder.
            measurement.FromStream(new MemoryStream(File.ReadAllBytes(aMeasurementFile)));
            DisplayMeasurement(measurement, LotUtils.GetRelativeLotPath(System.IO.Path.GetDirectoryName(aMeasurementFile)), aRecordNumber, aRecordCount);
        }

        public void DisplayMeasurement(AppMeasurement measurement, string aRelativeLot, int aRecordNumber, int aRecordCount)
        {
            bool invert = true;
            Drawing.ClearScreenBuffer(!invert);

            // Draw info at the top
            SmallFont.DrawString(ref Core.Hardware.Display.Buffer, LotUtils.GetRelativeLotPath(aRelativeLot), 7, 5, true);

            // Scan Count
            int rightSide = 391;
            // 0 and 0 is the pair SaveMeasurement passes while saving, so no "n of m" counter is
            // drawn then.
            if (aRecordNumber == 0 && aRecordCount == 0)
            {
                TinyFont.DrawString("Saving...", rightSide - 55, 5, invert);
            }
            else
            {
                string result = aRecordNumber + " of " + aRecordCount;
                int textWidth = FontUtils.MeasureString(FontUtils.FontSize.Tiny, result);
                TinyFont.DrawString(result, rightSide - (textWidth + 5), 5, invert);
            }

            // Date and Location
            TinyFont.DrawString("Measured: " + measurement.Timestamp.ToString("MM/dd/yyyy HH:mm:ss"), 7, 37, invert);

            string gps = "";
            // A position of exactly zero latitude and zero longitude is treated as having no fix.
            if (measurement.Longitude == 0 && measurement.Latitude == 0)
            {
                gps = "Unknown (No GPS Fix)";
            }
            else
            {
                // Longitude is printed before latitude, each to five decimals, and the fix label
                // comes from GPSFixQuality.
                gps = StringUtils.Format(measurement.Longitude, 5) + ", " + StringUtils.Format(measurement.Latitude, 5) + " " + (measurement.GPSFixQuality > 0 ? "(GPS Fix)" : "(No GPS Fix)");
            }
            TinyFont.DrawString("Location: " + gps, 7, 57, invert);

            // Tags
            TinyFont.DrawString("Tags: " + FontUtils.AddEllipseToEndOfString(FontUtils.FontSize.Tiny, measurement.Tags, 320), 7, 77, invert);

            // Shows a projection only for 3 to 9 records in the lot, based on the statistics at
            // index 1, the first model.
            if (aRecordCount >= 3 && aRecordCount < 10)
            {
                LotUtils.LotStats soFar = LotUtils.GetStats(LotUtils.GetFullLotPath(aRelativeLot), 1);
                // Rebuilds the sum of squared deviations as SD² · (n − 1) from the current record
                // count n.
                float sum = (float)(System.Math.Pow(soFar.SD, 2)) * (aRecordCount - 1);

                float standardDev = 0;
                int iBelowOne = 0;
                // Assumes that sum stays the same as scans are added and finds the first total k ≤
                // 10 whose projected SD drops below 1. Example: n = 4, SD = 1.2 gives sum 4.32; k
                // = 5 gives 1.04 and k = 6 gives 0.93, so the screen shows "Passing StDev of 0.93
                // in 6 scans".
                for (int k = aRecordCount + 1; k <= 10; k++)
                {
                    standardDev = (float)(System.Math.Sqrt(sum / (k - 1)));
                    iBelowOne = k;
                    if (standardDev < 1)
                        break;
                }

                if (standardDev < 1)
                {
                    TinyFont.DrawString("Passing StDev of " + StringUtils.Format(standardDev, 2) + " in " + iBelowOne + " scans", 7, 97, invert);
                }
                else
                {
                    // When no k reaches below 1, standardDev holds the k = 10 value.
                    TinyFont.DrawString("Failing StDev of " + StringUtils.Format(standardDev, 2) + " in 10 scans", 7, 97, invert);
                }
            }

            // one or two predictions
            if (Models.Length <= 2)
            {
                // placements keep in sync with Lot Display above..
                int[] namePositions = new int[] { 15, 200 };
                int[] valuePositions = new int[] { 12, 197 };
                
                // Names come from the measurement while precision comes from the current Models,
                // so PredictionNames and PredictionValues must have at least Models.Length entries
                // or indexing throws.
                for (int i = 0; i < Models.Length; i++)
                {
                    SmallFont.DrawString(measurement.PredictionNames[i], namePositions[i], 124, invert);
                    LargeFont.DrawString(StringUtils.Format(measurement.PredictionValues[i], Models[i].DisplayFormatDecimalPrecision), valuePositions[i], 142, invert);
                }
            }
            // 3-4 predictions
            else if (Models.Length <= 4)
            {
                for (int i = 0; i < Models.Length; i++)
                {
                    string name = measurement.PredictionNames[i];
                    SmallFont.DrawString(name, 12, 128 + 27 * i, invert);
                    // The measurement screen has no SD column, so only the value is drawn at x =
                    // 235.
                    SmallFont.DrawString(StringUtils.Format(measurement.PredictionValues[i], Models[i].DisplayFormatDecimalPrecision), 235, 128 + 27 * i, invert);
                }
            }
            else if (Models.Length > 4)
            {
                for (int i = 0; i < (Models.Length > 6 ? 6 : Models.Length); i++)
                {
                    string name = measurement.PredictionNames[i];
                    TinyFont.DrawString(name, 12, 132 + 18 * i, invert);
                    TinyFont.DrawString(StringUtils.Format(measurement.PredictionValues[i], Models[i].DisplayFormatDecimalPrecision), 104, 132 + 18 * i, invert);
                }

                for (int i = 6; i < (Models.Length > 13 ? 13 : Models.Length); i++)
                {
                    string name = measurement.PredictionNames[i];
                    TinyFont.DrawString(name, 205, 132 + 18 * (i - 6), invert);
                    TinyFont.DrawString(StringUtils.Format(measurement.PredictionValues[i], Models[i].DisplayFormatDecimalPrecision), 297, 132 + 18 * (i - 6), invert);
                }
            }

            // No scrollbar is drawn for a single record or during saving (0 of 0).
            if (aRecordCount > 1)
            {
                Drawing.DrawVerticalScrollbar(aRecordCount, aRecordNumber, false);
            }

            Core.Hardware.Display.Update(Core.Hardware.Display.Buffer);
        }

        /// <summary>
        /// Don't write to the file here.
        /// Do a little data massaging too.
        /// Remember to call CollectRawSpectra as well.
        /// </summary>
        public override bool CollectRawSpectra(global::Common.Measurement aMeasurement)
        {
            // The base collection runs first so the measurement holds its spectra before the
            // models predict from it; predictions are set whatever the base result is.
            bool result = base.CollectRawSpectra(aMeasurement);
            // The cast requires an AppMeasurement, and any other Measurement subtype throws
            // InvalidCastException here.
            SetPredictions((AppMeasurement)aMeasurement);
            return result;
        }

        /// <summary>
        /// Write to the file here.
        /// Do a little display stuff maybe.
        /// </summary>
        public override void SaveMeasurement(global::Common.Measurement aMeasurement)
        {
            AppMeasurement measurement = (AppMeasurement)aMeasurement;

            if (DisplayMeasurementWhileSaving)
            {
                // The measurement's own Lot is passed as the relative lot path, so the screen
                // shows where it is being saved.
                DisplayMeasurement(measurement, aMeasurement.Lot, 0, 0);
            }

            // After the base save, Options.DefaultLot is written under the key Name +
            // ".DefaultLot".
            base.SaveMeasurement(measurement);

            // write the current lot in there to the sd card
            Settings.WriteToSDCard(this.Name + ".DefaultLot", Options.DefaultLot);
        }

        #region Predictions

        public override void SetPredictions(AppMeasurement aMeasurement)
        {
            // Fresh arrays sized to Models.Length are built on every call, so index i always
            // matches Models[i], which the display and text writers rely on.
            aMeasurement.PredictionNames = new string[Models.Length];
            aMeasurement.PredictionValues = new float[Models.Length];

            for (int i = 0; i < Models.Length; i++)
            {
                global::Common.Model model = Models[i];
                // The name and value are read only after SetPrediction has run on this
                // measurement, so they belong to it.
                model.SetPrediction(aMeasurement);
                aMeasurement.PredictionNames[i] = model.PredictionName;
                aMeasurement.PredictionValues[i] = model.PredictionValue;
            }
        }

        public override void WriteTextFileHeader(global::Common.Measurement aMeasurement, TextWriter tr)
        {
            tr.Write("Measurement ID\tDevice ID\tLot");
            // Columns follow Models order, matching WriteTextFileEntry, and each row ends with
            // CRLF.
            for (int j = 0; j < Models.Length; j++)
            {
                tr.Write("\t" + Models[j].PredictionName);
            }
            tr.Write("\r\n");
        }

        public override void WriteTextFileEntry(global::Common.Measurement aMeasurement, TextWriter tr)
        {
            AppMeasurement measurement = (AppMeasurement)aMeasurement;
            tr.Write(measurement.MeasurementID + "\t" + measurement.DeviceID + "\t" + measurement.Lot);
            for (int j = 0; j < Models.Length; j++)
            {
                // Text output uses TextOutputDecimalPrecision, which is separate from the
                // on-screen DisplayFormatDecimalPrecision.
                tr.Write("\t" + StringUtils.Format(measurement.PredictionValues[j], Models[j].TextOutputDecimalPrecision));
            }
            tr.Write("\r\n");
        }

        #endregion
    }
}
