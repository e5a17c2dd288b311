/*
 * Runs a measurement in a fixed order of lamp, shutter and spectrometer steps, saves it as a
 * record file with a text log entry and lot statistics, and takes all three away again on delete.
 * CollectRawSpectra fills an AppMeasurement from Options and device settings, takes four spectra
 * and then calls BuildSpectra. SaveMeasurement goes through WriteToLog, which calls the
 * overridable header and entry writers and stores the entry's byte range on the measurement.
 * DeleteMeasurement reverses the statistics with the same ordinals and drops the log lines by
 * measurement ID. Subclasses supply notes, predictions and log text through the empty virtual
 * methods, and the two menus change the default lot or act on a record chosen in the browser.
 */
using System;
using System.Collections;
using System.IO;

using Core.Hardware;
using Core.Screens;
using Core.Utils;
using Common;

namespace F75XDeviceApp
{
    /// <summary>
    /// Base of the measurement apps: the measurement options, the collection of the four spectra
    /// (light and dark, reference and specimen), saving a record with its text log entry and lot
    /// statistics, and the app's own menus.
    /// </summary>
    public class F75XApp : App
    {
        /// <summary>
        /// Init creates these options fresh, and in this class only DefaultLot is read from or
        /// written to the card, so the other fields keep these defaults unless a subclass sets
        /// them.
        /// </summary>
        public class AppOptions
        {
            /// <summary>
            /// Changed from ShowAppMenu and kept on the card under the app's Name followed by
            /// ".DefaultLot".
            /// </summary>
            public string DefaultLot = "\\";
            public string DefaultTags = "";
            public int SampleScansToAverage = 1;
            public int ReferenceScansToAverage = 1;
            /// <summary>
            /// Integration times in milliseconds.
            /// </summary>
            public float SampleIntegrationTime = 10;
            /// <summary>
            /// Scan divides by 1000 before calling Spectrometer.Read, so the default 10 is passed
            /// as 0.01; the details screen multiplies by 10 and shows 100.
            /// </summary>
            public float ReferenceIntegrationTime = 10;
            /// <summary>
            /// An estimated dark spectrum is taken as zero counts instead of being measured with
            /// the lamp off.
            /// </summary>
            public bool EstimateReferenceDarkSpectra = false;
            /// <summary>
            /// When true, the specimen dark is a zero-filled array of SpectrometerSensorCount
            /// values and no scan is made.
            /// </summary>
            public bool EstimateSpecimenDarkSpectra = false;
            /// <summary>
            /// The lot levels, e.g. BIN, FRUIT, SIDE, and how many of each the level above holds.
            /// </summary>
            public string[] IncrementationLogic_Lots = new string[0];
            public int[] IncrementationLogic_Maximums = new int[0];
        }

        /// <summary>
        /// Null until Init runs; LoadOptions and SaveOptions dereference it, so Init has to come
        /// first, as the app menu does before LoadOptions.
        /// </summary>
        public AppOptions Options;

        public override void Init()
        {
            Options = new AppOptions();
        }

        public override Measurement CreateMeasurement()
        {
            AppMeasurement measurement = new AppMeasurement();
            measurement.Models = Models;
            return measurement;
        }

        public virtual void ShowNotes()
        {
        }

        public virtual void SetPredictions(AppMeasurement aMeasurement)
        {
        }

        /// <summary>
        /// The cast throws for any Measurement that is not an AppMeasurement; CreateMeasurement
        /// only makes AppMeasurement instances.
        /// </summary>
        public override void SetPredictions(Measurement aMeasurement)
        {
            SetPredictions((AppMeasurement)aMeasurement);
        }

        /// <summary>
        /// WriteToLog calls this only when the log file did not exist before the entry is written;
        /// the base writes nothing.
        /// </summary>
        public virtual void WriteTextFileHeader(Measurement aMeasurement, TextWriter tr)
        {
        }

        /// <summary>
        /// RemoveFromLog keeps every line that does not start with the measurement ID, so entry
        /// lines written without that prefix stay in the log after a delete.
        /// </summary>
        public virtual void WriteTextFileEntry(Measurement aMeasurement, TextWriter tr)
        {
        }

        public override void LoadOptions()
        {
            // The current value is passed as the fallback, so a missing key leaves DefaultLot
            // unchanged.
            Options.DefaultLot = Settings.ReadFromSDCard(Name + ".DefaultLot", Options.DefaultLot);
        }

        public override void SaveOptions()
        {
            Settings.WriteToSDCard(Name + ".DefaultLot", Options.DefaultLot);
        }

        /// <summary>
        /// Lamp on; the light reference with the shutter closed, the light specimen with it open;
        /// the darks with the lamp off unless they are estimated; then the models build their
        /// spectra. False when the collection fails.
        /// </summary>
        public override bool CollectRawSpectra(Measurement aMeasurement)
        {
            AppMeasurement measurement = (AppMeasurement)aMeasurement;
            try
            {
                measurement.Timestamp = DateTime.Now;
                measurement.AppID = ID;
                measurement.AppName = Name;
                measurement.Tags = Options.DefaultTags;
                measurement.PCBTemperature = Temperature.Read();
                // The receiver is read while the spectra are taken.
                GPS.UpdateStatusAsync();
                // Six coefficients are copied into the record, each read with the bounds -9999 and
                // 9999 and falling back to 300, 3.3, then zeros.
                measurement.WavelengthInterpolationC0 = Settings.Read("Device.Spectrometer.C0", 300f, -9999, 9999);
                measurement.WavelengthInterpolationC1 = Settings.Read("Device.Spectrometer.C1", 3.3f, -9999, 9999);
                measurement.WavelengthInterpolationC2 = Settings.Read("Device.Spectrometer.C2", 0f, -9999, 9999);
                measurement.WavelengthInterpolationC3 = Settings.Read("Device.Spectrometer.C3", 0f, -9999, 9999);
                measurement.WavelengthInterpolationC4 = Settings.Read("Device.Spectrometer.C4", 0f, -9999, 9999);
                measurement.WavelengthInterpolationC5 = Settings.Read("Device.Spectrometer.C5", 0f, -9999, 9999);
                measurement.ReferenceScansToAverage = Options.ReferenceScansToAverage;
                measurement.SpecimenScansToAverage = Options.SampleScansToAverage;
                measurement.ReferenceIntegrationTime = Options.ReferenceIntegrationTime;
                measurement.SampleIntegrationTime = Options.SampleIntegrationTime;

                // The order matters: the reference is scanned with the lamp on and the shutter
                // closed, the specimen with the lamp on and the shutter open.
                Step1.Draw(true, Name, measurement.Lot, Core.Text.Phrases.Common.RECORDING_REFERENCE_SPECTRA + "...");
                Lamp.On();
                Shutter.Close();
                measurement.LightReferenceSpectra = Scan(Options.ReferenceIntegrationTime, Options.ReferenceScansToAverage);

                Step2.Draw(true, Name, measurement.Lot, Core.Text.Phrases.Common.RECORDING_SPECIMEN_SPECTRA + "...");
                Shutter.Open();
                measurement.LightSpecimenSpectra = Scan(Options.SampleIntegrationTime, Options.SampleScansToAverage);

                Step3.Draw(true, Name, measurement.Lot);
                Lamp.Off();
                // The lamp is off and the shutter still open from the specimen scan, so this dark
                // uses the specimen settings in the specimen position.
                measurement.DarkSpecimenSpectra = Options.EstimateSpecimenDarkSpectra
                    ? new float[measurement.SpectrometerSensorCount]
                    : Scan(Options.SampleIntegrationTime, Options.SampleScansToAverage);
                // Closing the shutter again puts the dark reference in the same position as the
                // light reference.
                Shutter.Close();
                measurement.DarkReferenceSpectra = Options.EstimateReferenceDarkSpectra
                    ? new float[measurement.SpectrometerSensorCount]
                    : Scan(Options.ReferenceIntegrationTime, Options.ReferenceScansToAverage);
                Shutter.Stop();

                // Polls every 10 ms for the update started before the scans, so the position below
                // comes from that update.
                while (GPS.updatingStatus)
                {
                    System.Threading.Thread.Sleep(10);
                }
                measurement.Latitude = GPS.Latitude;
                measurement.Longitude = GPS.Longitude;
                measurement.GPSFixQuality = GPS.FixQuality;
                // The satellite count is cast to a byte and so keeps only its low eight bits.
                measurement.GPSSatellites = (byte)GPS.Satellites;

                Processing.Draw();
                // BuildSpectra runs only after all four spectra are in place.
                BuildSpectra(measurement);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from any step ends here; the lamp is turned off and the shutter
                // closed and stopped so the hardware is not left running, and the partly filled
                // measurement is reported as failed.
                Microsoft.SPOT.Debug.Print(ex.ToString());
                Lamp.Off();
                Shutter.Close();
                Shutter.Stop();
                // The measurement is over; the menus draw again.
                ExitAppMenu = false;
                UI.Utils.ExitMenu = false;
                return false;
            }
        }

        static float[] Scan(float aIntegrationTimeMs, int aScansToAverage)
        {
            Spectrometer.Read(aIntegrationTimeMs / 1000f, aScansToAverage);
            // Clone gives each spectrum its own array, so the next Read cannot change a spectrum
            // already stored on the measurement.
            return (float[])Spectrometer.LastSpectra.Clone();
        }

        /// <summary>
        /// The log entry, the record itself, then the lot statistics: ordinal 0 counts the
        /// records, ordinal k + 1 holds the predictions of model k.
        /// </summary>
        public override void SaveMeasurement(Measurement aMeasurement)
        {
            AppMeasurement measurement = (AppMeasurement)aMeasurement;

            // WriteToLog runs first and sets TextFileStartPos and TextFileEndPos on the
            // measurement before the measurement is streamed into the record.
            WriteToLog(measurement);

            // File.Create replaces any existing file with the same name.
            FileStream record = File.Create(measurement.Filename);
            measurement.ToStream(record);
            record.Close();

            LotUtils.AddStats(measurement.Lot, 0, 0);
            // With two models, ordinals 1 and 2 get PredictionValues[0] and PredictionValues[1].
            for (int k = 0; k < measurement.PredictionValues.Length; k++)
            {
                LotUtils.AddStats(measurement.Lot, k + 1, measurement.PredictionValues[k]);
            }
            // One flush after the log, the record and the statistics are all written.
            SDCard.Flush();

            // The Save key set these to leave the menus; the menus draw again from here on.
            ExitAppMenu = false;
            UI.Utils.ExitMenu = false;
        }

        string LogFile
        {
            // The two parts are joined with no separator added between them.
            get { return LotUtils.Root + TextOutputFile; }
        }

        public override void WriteToLog(Measurement aMeasurement)
        {
            // The root is created first so the append stream below can create the log file in it.
            if (!Directory.Exists(LotUtils.Root))
            {
                Directory.CreateDirectory(LotUtils.Root);
            }
            // Checked before opening, because FileMode.Append creates a missing file and it would
            // always look existing afterwards.
            bool isNew = !File.Exists(LogFile);
            FileStream log = new FileStream(LogFile, FileMode.Append);
            StreamWriter writer = new StreamWriter(log);
            if (isNew)
            {
                WriteTextFileHeader(aMeasurement, writer);
                writer.Flush();
            }
            // Read after the header flush, so the range covers only the entry; for a new log with
            // a 40-byte header and a 25-byte entry, start is 40 and end is 65.
            aMeasurement.TextFileStartPos = log.Position;
            WriteTextFileEntry(aMeasurement, writer);
            writer.Flush();
            aMeasurement.TextFileEndPos = log.Position;
            writer.Close();
        }

        /// <summary>
        /// Drops the log lines of the measurement; every entry starts with its measurement ID.
        /// </summary>
        public override void RemoveFromLog(Measurement aMeasurement)
        {
            if (!File.Exists(LogFile))
            {
                return;
            }
            // All lines are read before File.Create truncates the file, and the kept lines are
            // written back with CRLF endings.
            string[] lines = File.ReadAllLines(LogFile);
            StreamWriter writer = new StreamWriter(File.Create(LogFile));
            foreach (string line in lines)
            {
                if (!line.StartsWith(aMeasurement.MeasurementID.ToString()))
                {
                    writer.Write(line + "\r\n");
                }
            }
            writer.Close();
        }

        /// <summary>
        /// The record's statistics and log entry go with it, and so do lots left empty.
        /// </summary>
        public override void DeleteMeasurement(string aMeasurementFile)
        {
            AppMeasurement measurement = new AppMeasurement();
            // The record is read first to get the prediction values whose statistics have to be
            // taken back out.
            measurement.FromBytes(File.ReadAllBytes(aMeasurementFile));
            // The lot comes from the path as given, before CardPath changes the name's case.
            string lot = Path.GetDirectoryName(aMeasurementFile);
            aMeasurementFile = CardPath(aMeasurementFile);

            // These mirror the ordinals SaveMeasurement added: 0 for the count, k + 1 for model k.
            LotUtils.RemoveStats(lot, 0, 0);
            for (int k = 0; k < measurement.PredictionValues.Length; k++)
            {
                LotUtils.RemoveStats(lot, k + 1, measurement.PredictionValues[k]);
            }
            RemoveFromLog(measurement);
            base.DeleteMeasurement(aMeasurementFile);
            // Runs after the file is gone, so the lot can now be found empty.
            LotUtils.DeleteEmptyLots(lot);
            SDCard.Flush();
        }

        /// <summary>
        /// The browser hands on upper-cased names; this is the file's name as the card keeps it.
        /// </summary>
        static string CardPath(string aFile)
        {
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(aFile)))
            {
                // The comparison ignores case; when no file matches, the path is returned
                // unchanged.
                if (string.Compare(Path.GetFileName(file), Path.GetFileName(aFile), true) == 0)
                {
                    return file;
                }
            }
            return aFile;
        }

        /// <summary>
        /// Deletes every measurement in the lot and its sub-lots.
        /// </summary>
        public void DeleteLot(string aFullLotPath)
        {
            if (!Directory.Exists(aFullLotPath))
            {
                return;
            }
            // Sub-lots are cleared first, so their folders may already be removed when this lot is
            // checked for emptiness.
            foreach (string folder in Directory.GetDirectories(aFullLotPath))
            {
                DeleteLot(folder);
            }
            foreach (string file in Directory.GetFiles(aFullLotPath))
            {
                // Any file whose lower-cased path contains ".f750dat" counts as a measurement;
                // other files are left in place.
                if (file.ToLower().IndexOf(".f750dat") > -1)
                {
                    DeleteMeasurement(file);
                }
            }
            LotUtils.DeleteEmptyLots(aFullLotPath);
        }

        /// <summary>
        /// Measurement Options: change the lot of the next measurement, or show the app's notes.
        /// </summary>
        public override void ShowAppMenu()
        {
            Core.Text.AbstractBaseClass text = Core.Text.Phrases.Common;
            string choice = UI.Utils.ShowMenu(new string[] { text.CHANGE_LOT_NO, text.CURRENT_APP }, text.CHANGE_LOT_NO);

            if (choice == text.CHANGE_LOT_NO)
            {
                string how = UI.Utils.ShowMenu(new string[] { text.SELECT_RECENTLY_USED_LOTS, text.SELECT_LOTS_FROM_LIST, text.EDIT_LOTS_MANUALLY }, text.SELECT_RECENTLY_USED_LOTS);
                // "<-" marks no choice; it stays when the recent list is empty, no lots exist, or
                // none of the three options was picked.
                string lot = "<-";
                if (how == text.SELECT_RECENTLY_USED_LOTS && Core.Environment.RecentLots.Length > 0)
                {
                    lot = UI.Utils.ShowMenu(Core.Environment.RecentLots, Options.DefaultLot);
                }
                else if (how == text.SELECT_LOTS_FROM_LIST)
                {
                    ArrayList lots = new ArrayList();
                    AddLots(lots, LotUtils.Root);
                    if (lots.Count > 0)
                    {
                        lot = UI.Utils.ShowMenu((string[])lots.ToArray(typeof(string)), Options.DefaultLot);
                    }
                }
                else if (how == text.EDIT_LOTS_MANUALLY)
                {
                    lot = UI.Utils.TextInput(UI.Utils.LOT_ALPHABET, text.EDIT_LOTS_MANUALLY_INSTRUCTIONS, Options.DefaultLot);
                }

                // Only a real, non-blank lot is stored and saved to the card at once.
                if (lot != "<-" && lot.Trim().Length > 0)
                {
                    Options.DefaultLot = lot;
                    SaveOptions();
                }
            }
            else if (choice == text.CURRENT_APP)
            {
                ShowNotes();
                NextKey();
            }

            // Every branch returns to the main menu on its current item.
            UI.Utils.ShowMainMenu(UI.Menus.MainMenu.CurrentSelectedItem);
        }

        /// <summary>
        /// Waits until the key that opened the screen is let go, then for the next key.
        /// </summary>
        static int NextKey()
        {
            // Clearing keyCode before each read lets the loop see when the key is released; it
            // checks again every 30 ms.
            KeyPad keys = Core.Environment.KeyPad;
            do
            {
                keys.keyCode = 0;
                keys.SetKeyCode();
                System.Threading.Thread.Sleep(30);
            }
            while (keys.keyCode != 0);
            keys.WaitForKeypress();
            return (int)keys.keyCode;
        }

        static void AddLots(ArrayList aLots, string aFolder)
        {
            // Depth-first, so each lot comes right before its sub-lots; the trailing backslash is
            // trimmed from each relative path.
            foreach (string folder in Directory.GetDirectories(aFolder))
            {
                aLots.Add(LotUtils.GetRelativeLotPath(folder).TrimEnd('\\'));
                AddLots(aLots, folder);
            }
        }

        /// <summary>
        /// The menu of the record chosen in the browser; it returns to the browser.
        /// </summary>
        public override void ShowMeasurementMenu()
        {
            Core.Text.AbstractBaseClass text = Core.Text.Phrases.Common;
            // The browser's name is matched to the card's name before the record is read or
            // deleted.
            string file = CardPath(Core.Environment.CurrentFile);
            string choice = UI.Utils.ShowMenu(new string[] { text.MEASUREMENT_DETAILS, text.VIEW_SPECTRA, text.DELETE_MEASUREMENT }, text.MEASUREMENT_DETAILS);

            // The record is read whichever item was chosen, because each branch needs it.
            byte[] record = File.ReadAllBytes(file);
            AppMeasurement measurement = new AppMeasurement();
            measurement.FromBytes(record);

            if (choice == text.MEASUREMENT_DETAILS)
            {
                // Integration times are passed in tenths of a millisecond; 10 ms is shown as 100.
                RecordDetails.Draw(Path.GetFileName(file), measurement.AppName, measurement.Timestamp, record.Length,
                    measurement.Latitude, measurement.Longitude, (int)(measurement.SampleIntegrationTime * 10), (int)(measurement.ReferenceIntegrationTime * 10));
                NextKey();
            }
            else if (choice == text.VIEW_SPECTRA)
            {
                Drawing.ClearScreenBuffer(false);
                UI.Utils.DrawSpectra(1, 72, 0, measurement.LightSpecimenSpectra.Length, measurement.LightSpecimenSpectra, 200, 20);
                Display.Update(Display.Buffer);
                NextKey();
            }
            else if (choice == text.DELETE_MEASUREMENT)
            {
                GenericMessage.DrawMultiline(text.DELETE_MEASUREMENT, text.CONFIRM_DELETE_LINE_1,
                    new string[] { text.CONFIRM_DELETE_LINE_2, "", text.PRESS_LEFT_TO_ABORT }, false);
                SmallFont.DrawString(ref Display.Buffer, text.PRESS_RIGHT_TO_CONFIRM, 10, 205, true);
                Display.Update(Display.Buffer);
                // Only the Right key confirms; any other key leaves the record in place.
                if (NextKey() == KeyPad.KeyCode.Right)
                {
                    DeleteMeasurement(file);
                    // After a delete the file is gone, so the browser is sent to the record's lot
                    // instead.
                    file = Path.GetDirectoryName(file);
                }
            }

            UI.Utils.ShowMeasurement(file);
        }
    }
}
