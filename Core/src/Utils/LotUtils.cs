using System;
using Common;
using System.IO;
using Microsoft.SPOT;
using System.Threading;

namespace Core.Utils
{
    public class LotUtils
    {
        public class LotStats
        {
            public int RecordCount;
            public float Avg;
            public float SD;
            public float Min;
            public float Max;
            public bool Exists;
            public float[] Predictions = new float[0];
        }

        public static string Root = @"\SD\Data\";

        /// <summary>
        /// Moves a measurement to a different lot, optionally overwriting an existing measurement with the same name
        /// </summary>
        /// <param name="aFilePath">Full path to the existing measurement we want to move</param>
        /// <param name="aNewLot">Relative path to the lot we want to move it to. Should NOT be a full path</param>
        /// <param name="aOverwrite">Whether or not to overwrite an existing measurement if it exists in the destination</param>
        /// <returns>True if the file moved correctly, False if something bad happens</returns>
        public static bool MoveMeasurement(string aFilePath, string aNewLot, bool aOverwrite)
        {
            string oldLot = Path.GetDirectoryName(aFilePath);
            string newLot = StringUtils.Replace(Root + aNewLot, "\\\\", @"\").Trim();
            if (Path.GetFullPath(oldLot) != Path.GetFullPath(newLot))
            {
                string destinationPath = Path.Combine(newLot, Path.GetFileName(aFilePath));
                string destinationDirectory = Path.GetDirectoryName(destinationPath);
                if (!Directory.Exists(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }
                int index = 1;
                string newFile = destinationPath;
                // Loop starts by probing the name itself, then tries M_002, M_003 and so on, so it
                // only exits once newFile names a free path.
                while (File.Exists(newFile))
                {
                    index++;
                    newFile = Path.Combine(
                        Path.GetDirectoryName(destinationPath),
                        "M_" + StringUtils.ZeroPadString(index, 3) + ".f750dat");
                }
                destinationPath = newFile;
                // Because the loop above only stops on a free name, this is false here and the
                // overwrite branch below is not reached.
                bool fileExistsInDestination = File.Exists(destinationPath);
                if (fileExistsInDestination)
                {
                    if (aOverwrite)
                    {
                        Thread.Sleep(500);
                        File.Delete(destinationPath);
                    }
                    else
                    {
                        return false;
                    }
                }
                Measurement m = new Measurement();
                m.FromBytes(File.ReadAllBytes(aFilePath)); //Load the measurement
                // Stats are removed from the source lot before the file moves, while the
                // measurement and its lot folder still exist. Index 0 holds sample stats with a
                // dummy 0 value, and model i is stored under index i + 1.
                RemoveStats(Path.GetDirectoryName(aFilePath), 0, 0); //Decrement the stats for the old lot
                for (int modelIndex = 0; modelIndex < m.Models.Length; modelIndex++)
                {
                    RemoveStats(Path.GetDirectoryName(aFilePath), modelIndex + 1, m.Models[modelIndex].PredictionValue);
                }
                //Move the measurement
                File.Move(aFilePath, destinationPath);

                // Runs after the move so the source lot no longer holds this measurement and can
                // be removed if it is now empty.
                DeleteEmptyLots(oldLot); //Cleanup any empty lots

                //Set the Environment.CurrentLot to the new lot and current file
                Environment.CurrentFile = destinationPath;
                // AddStats below takes a relative path, so it is given the trimmed lot name and
                // not the full destination folder.
                Environment.CurrentLot = aNewLot.Trim();
                AddStats(Environment.CurrentLot, 0, 0); //Increment the stats for the new file
                for (int modelIndex = 0; modelIndex < m.Models.Length; modelIndex++)
                {
                    AddStats(Environment.CurrentLot, modelIndex + 1, m.Models[modelIndex].PredictionValue);
                }
                m = null;
                Environment.AddRecentLot(aNewLot);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the parent lot of a given lot
        /// </summary>
        /// <param name="aLot">The lot we want a parent for</param>
        /// <returns>The new parent lot name</returns>
        public static string GetParentLot(string aLot)
        {
            string[] temp = aLot.Replace('/', '\\').Split('\\');
            string parent = "";
            int goUntil = 0;
            // A trailing slash leaves an empty last element, so one extra element is dropped. Both
            // "A\B\" and "A\B" give "A\".
            if (temp[temp.Length - 1] == "")
            {
                goUntil = temp.Length - 2;
            }
            else
            {
                goUntil = temp.Length - 1;
            }
            for (int i = 0; i < goUntil; i++)
            {
                parent += temp[i] + '\\';
            }
            return parent;
        }

        /// <summary>
        /// Counts the total number of measurements in a lot with variations on watching the sub folders or not
        /// </summary>
        /// <param name="aIndexName">The index we want to count</param>
        /// <param name="aRelativePath">The lot path we want to count</param>
        /// <param name="aExtension">The extension we want to count</param>
        /// <param name="aSubFolders">Specify whether or not to count sub folders too</param>
        /// <returns></returns>
        public static int CountLotMeasurements(string aIndexName, string aRelativePath, string aExtension, bool aSubFolders)
        {
            string fullPath = GetFullLotPath(aRelativePath);

            // Cached count file. The uint is written with GetBytes, but only a ushort is read back
            // when the cache is used.
            string filename = Path.Combine(fullPath, "count.bin");

            if (File.Exists(filename))
                return BitUtils.ToUShort(File.ReadAllBytes(filename));

            uint count = (uint)FileUtils.CountFiles(fullPath, aExtension, aSubFolders);
            File.WriteAllBytes(filename, BitUtils.GetBytes(count));
            return (int)count;
        }

        /// <summary>
        /// Returns the full path to a lot (Root + \\ + aLot + \\). It will remove any duplicate slashes and end with a slash
        /// </summary>
        /// <param name="aLot">Lot we want a full path to</param>
        /// <returns>The full path to the lot remove duplicate slashes and end with a slash</returns>
        public static string GetFullLotPath(string aLot)
        {
            string fullPath = Root + "\\" + aLot + "\\";
            // Replace is repeated until no double slash is left, because one pass can leave new
            // pairs, for example from "\\\".
            while (fullPath.IndexOf("\\\\") > -1)
                fullPath = StringUtils.Replace(fullPath, "\\\\", "\\");
            return fullPath;
        }

        /// <summary>
        /// Gets the total number of measurements in the given lot. Pass \\ for the root lot. The path does not need to be an absolute path.
        /// </summary>
        /// <param name="aRelativeLotPath">Lot path we want to count. Does not end in a trailing slash, does not require a full path but not have duplicate slashes(\\). Use \\ for root.</param>
        /// <returns>Number of file in the lot with the extension .f750dat</returns>
        public static int GetCurrentLotCount(string aRelativeLotPath)
        {
            string lotPath = GetFullLotPath(aRelativeLotPath);
            return FileUtils.CountFiles(lotPath, ".f750dat", false);
        }

        /// <summary>
        /// Gets the next measurement filename taking into account the lot we are putting the file in
        /// </summary>
        /// <param name="aLot">Lot we want to name from (\\ for root)</param>
        /// <returns>Fully qualfied filename of file to use</returns>
        public static string GetNextMeasurementFilename(string aLot)
        {
            string lotPath = GetFullLotPath(aLot);
            if (!Directory.Exists(lotPath))
            {
                Directory.CreateDirectory(lotPath);
            }
            string fileName = "";
            // Tries M_001 up to M_998 and takes the first name that is free. If all of them are
            // taken, M_998 is returned even though it exists.
            for (int fileNameIndex = 1; fileNameIndex < 999; fileNameIndex++)
            {
                fileName = Path.Combine(lotPath, "M_" + StringUtils.ZeroPadString(fileNameIndex, 3) + ".f750dat");
                if (!File.Exists(fileName)) //This file does not exist, we have found our next filename
                    break;
            }
            return fileName;
        }

        public static string GetIncrementingPortion(string aLot, string aLotElement)
        {
            // start is -1 when aLotElement is absent, and the Substring calls below depend on it
            // being found.
            int start = aLot.TrimStart('\\').IndexOf(aLotElement);
            int end = aLot.TrimStart('\\').IndexOf(@"\", start);
            if (end == -1) //Last element is what we are looking for
            {
                return aLot.TrimStart('\\').Substring(start + aLotElement.Length);
            }
            else
            {
                return aLot.TrimStart('\\').Substring(start + aLotElement.Length, end - start - aLotElement.Length);
            }
        }

        public static string GetRelativeLotPath(string aFullLotPath)
        {
            string returnValue = ("\\" + aFullLotPath + "\\").Replace('/', '\\');
            while (returnValue.IndexOf("\\\\") > -1)
                returnValue = StringUtils.Replace(returnValue, "\\\\", "\\");
            // Strips the root case-insensitively, so the result is upper case. For example,
            // "\SD\Data\Lot001" becomes "LOT001\".
            return StringUtils.Replace(returnValue.ToUpper(), Root.ToUpper(), "");
        }

        /// <summary>
        /// Checks to see if the path is the root folder
        /// </summary>
        /// <param name="aFullLotPath">Full lot path</param>
        /// <returns>True if it is the root folder, false otherwise</returns>
        public static bool IsRootFolder(string aFullLotPath)
        {
            // Adds a trailing slash and collapses duplicates so the text can be compared with
            // Root, which ends in a slash.
            string lotPath = (aFullLotPath + "\\").Replace('/', '\\');
            while (lotPath.IndexOf("\\\\") > -1)
                lotPath = StringUtils.Replace(lotPath, "\\\\", "\\");
            return lotPath.ToUpper() == Root.ToUpper();
        }

        /// <summary>
        /// Adds a new statistic and prediction to the stats file of a lot given by its relative path.
        /// </summary>
        /// <param name="aRelativeLotPath">Relative lot path</param>
        /// <param name="aIndexNumber">Index number (0 value or sample stats go in it's lot folder. 1 to 8 models go in that lot folder.</param>
        /// <param name="aPrediction">Prediction to add to the list of predictions</param>
        public static int AddStats(string aRelativeLotPath, int aIndexNumber, float aPrediction)
        {
            return AddStats(GetFullLotPath(aRelativeLotPath), aIndexNumber, BitUtils.GetFloatBytes(aPrediction));
        }

        /// <summary>
        /// Adds a new statistic and prediction to the stats file. Requires a full lot path and not a relative one.
        /// </summary>
        /// <param name="aFullLotPath">Fully qualified folder name</param>
        /// <param name="aIndexNumber">Index number (0 value or sample stats go in it's lot folder. 1 to 8 models go in that lot folder.</param>
        /// <param name="aPrediction">Prediction to add to the list of predictions</param>
        public static int AddStats(string aFullLotPath, int aIndexNumber, byte[] aPrediction)
        {
            ushort count = 1;
            // File layout: a ushort record count, followed by one 4-byte float for each record.
            string filename = StringUtils.Replace(aFullLotPath + @"\Stats_" + aIndexNumber + ".dat", "\\\\", "\\");
            try
            {
                if (!Directory.Exists(aFullLotPath))
                {
                    Directory.CreateDirectory(aFullLotPath);
                }
                // A new or empty file gets count 1 and the first value. Otherwise the count at
                // offset 0 is rewritten and the value is appended at the end.
                FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                if (fs.Length == 0)
                {
                    byte[] initialBytes = BitUtils.GetBytes((ushort)1);
                    fs.Write(initialBytes, 0, initialBytes.Length);
                    fs.Write(aPrediction, 0, 4);
                    initialBytes = null;
                }
                else
                {
                    ushort records = BitUtils.ToUShort(fs);
                    fs.Seek(0, SeekOrigin.Begin);
                    count = (ushort)(records + 1);
                    byte[] countBytes = BitUtils.GetBytes(count);
                    fs.Write(countBytes, 0, countBytes.Length);

                    fs.Seek(0, SeekOrigin.End);
                    fs.Write(aPrediction, 0, 4);
                    countBytes = null;
                }
                fs.Flush();
                fs.Close();
                // Flushes the card after every update, so the stats survive a power loss before
                // the next write.
                Hardware.SDCard.Flush();
                Debug.GC(true);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    Debug.Print(ex.Message);
            }

            // Repeats the same update in every ancestor folder up to, but not including, the root.
            // Each level therefore holds cumulative stats for its subtree.
            if (Directory.Exists(aFullLotPath))
            {
                Debug.GC(true);
                string parentFolder = new DirectoryInfo(aFullLotPath).Parent.FullName;
                if (!IsRootFolder(parentFolder))
                {
                    AddStats(parentFolder, aIndexNumber, aPrediction);
                }
            }
            // count is still 1 if the update failed or the file was new. Only the count from this
            // level is returned, not from the parents.
            return count;
        }

        /// <summary>
        /// Removes a prediction from the stats file.
        /// </summary>
        /// <param name="aLot">Fully qualify lot folder</param>
        /// <param name="aIndexNumber">Index number</param>
        /// <param name="aPrediction">Prediction to remove from the prediction list</param>
        public static void RemoveStats(string aLot, int aIndexNumber, float aPrediction)
        {
            string filename = StringUtils.Replace(aLot + @"\Stats_" + aIndexNumber + ".dat", "\\\\", "\\");
            if (File.Exists(filename))
            {
                FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // Decrementing a stored 0 wraps to 65535, and the check below clamps such a
                // wrapped value back to 0.
                ushort count = (ushort)(BitUtils.ToUShort(fs) - 1);
                if (count > 65000) count = 0;
                if (count <= 0)
                {
                    count = 0;
                    fs.Seek(0, SeekOrigin.Begin);
                    byte[] countBytes = BitUtils.GetBytes(count);
                    fs.Write(countBytes, 0, countBytes.Length);
                    // Once the count reaches zero, only the 2-byte header is kept and all values
                    // are dropped.
                    fs.SetLength(2);
                }
                else
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    byte[] countBytes = BitUtils.GetBytes(count);
                    fs.Write(countBytes, 0, countBytes.Length);
                    float last = float.MinValue;
                    fs.Seek(-4, SeekOrigin.End);
                    last = (float)BitUtils.ToFloat(fs);
                    // The removed value is swapped with the last value and the file is truncated
                    // by 4 bytes, so the order of the values is not kept. With [a,b,c] and b
                    // removed, the result is [a,c].
                    if (last == aPrediction)
                    {
                        fs.SetLength(fs.Length - 4);
                    }
                    else
                    {
                        fs.Seek(2, SeekOrigin.Begin);
                        // Scans from offset 2 with count already decremented, so the final slot is
                        // not checked. That slot was handled by the comparison with last above.
                        for (int i = 0; i < count; i++)
                        {
                            if (BitUtils.ToFloat(fs) == aPrediction)
                            {
                                fs.Seek(-4, SeekOrigin.Current);
                                fs.Write(BitUtils.GetFloatBytes(last), 0, 4);
                                fs.SetLength(fs.Length - 4);
                                break;
                            }
                        }
                    }
                }
                fs.Close();
            }
            // Walks up to the ancestors, mirroring AddStats. The root folder itself never stores
            // stats.
            if (!IsRootFolder(aLot))
            {
                DirectoryInfo parent = new DirectoryInfo(aLot).Parent;
                if (!LotUtils.IsRootFolder(parent.FullName))
                {
                    LotUtils.RemoveStats(parent.FullName, aIndexNumber, aPrediction);
                }
            }
        }

        public static string IncrementLot(string aCurrentLot, string[] aLots, int[] aMaximums)
        {
            int Count = LotUtils.GetCurrentLotCount(aCurrentLot);
            // A synthetic last element "MeasurementNNN" is added so that the measurement count
            // takes part in carry propagation. For example, "\LotA001" with 5 files gives
            // {"LotA001","Measurement005"}.
            string[] LotAndValue = ((aCurrentLot.TrimStart('\\').TrimEnd('\\') + @"\Measurement" + StringUtils.ZeroPadString(Count, 3)).Split('\\'));
            string[] Prefixes = new string[LotAndValue.Length];
            int[] Values = new int[LotAndValue.Length];
            int[] Maximums = new int[LotAndValue.Length];
            for (int PrefixIndex = LotAndValue.Length - 1; PrefixIndex >= 0; PrefixIndex--)
            {
                Prefixes[PrefixIndex] = StringUtils.Replace(LotAndValue[PrefixIndex], StringUtils.GetNumericCharacters(LotAndValue[PrefixIndex]), "").Trim();
            }
            for (int LotIndex = LotAndValue.Length - 1; LotIndex >= 0; LotIndex--)
            {
                if (LotIndex == 0)
                {
                    Values[LotIndex] = int.Parse(StringUtils.GetNumericCharacters(LotAndValue[LotIndex]));
                    Maximums[LotIndex] = 999; ;
                }
                else
                {
                    Values[LotIndex] = int.Parse(StringUtils.GetNumericCharacters(LotAndValue[LotIndex]));
                    // The maximum for each element comes from the prefix of the element before it,
                    // so a lot type sets the limit of its children. Unknown prefixes default to
                    // 999.
                    int Index = Array.IndexOf(aLots, Prefixes[LotIndex-1]);
                    if (Index == -1)
                    {
                        Maximums[LotIndex] = 999; ;
                    }
                    else
                    {
                        Maximums[LotIndex] = aMaximums[Index];
                    }
                }
            }
            IncrementLot(LotAndValue, Values, Maximums);
            string rVal = "";
            // The synthetic measurement element is left out, so only the lot path is returned,
            // with each value padded to 3 digits.
            for (int Index = 0; Index < LotAndValue.Length -1; Index++)
            {
                rVal += @"\" + Prefixes[Index] + StringUtils.ZeroPadString(Values[Index], 3);
            }
            return rVal;
        }

        public static void IncrementLot(string[] aLotAndValues, int[] aCurrentValues, int[] aMaximums)
        {
            for (int LotIndex = aLotAndValues.Length - 1; LotIndex >= 0; LotIndex--)
            {
                int Maximum = aMaximums[LotIndex];
                if (LotIndex == aLotAndValues.Length - 1)
                {
                    // The limit for the last element is one lower, so a count of 998 with a
                    // maximum of 999 still rolls over.
                    Maximum --; //Use one less then the total folders so file 999 wouldn't show in a folder of 999
                }
                // Elements are processed from the last to the first, so a carry into a parent is
                // checked when the parent is reached. The first element is never reset.
                if (aCurrentValues[LotIndex] > Maximum)
                {
                    if (LotIndex > 0)
                    {
                        aCurrentValues[LotIndex] = 1;
                        aCurrentValues[LotIndex - 1]++;
                    }
                }
                else if (aCurrentValues[LotIndex] == 0)
                {
                    aCurrentValues[LotIndex] = 1;
                }
            }
        }

        public static void DeleteEmptyLots(string aFullLotPath)
        {
            //If there are no items in aFullLotPath with extension ext (f750dat) and there is no stats or log file
            if (!FileUtils.HasFiles(aFullLotPath, ".f750dat"))
            {
                if (Directory.Exists(aFullLotPath))
                {
                    //Delete the log file and the stats file
                    foreach (string f in Directory.GetFiles(aFullLotPath))
                        File.Delete(f);

                    foreach (string d in Directory.GetDirectories(aFullLotPath))
                    {
                        DeleteEmptyLots(d);
                    }
                }
                string Parent = "";
                DirectoryInfo dir = new DirectoryInfo(aFullLotPath);
                // The parent is recorded before the delete so that the walk upward can continue.
                // It stops below the root, so the root is never removed.
                if (dir.Parent != null && !IsRootFolder(dir.Parent.FullName))
                {
                    Parent = dir.Parent.FullName;
                }
                try
                {
                    // The delete fails if something is still in the folder, such as a subfolder
                    // that keeps measurements. The error is printed and cleanup continues.
                    Directory.Delete(aFullLotPath);
                }
                catch (Exception ex)
                {
                    Debug.Print(ex.Message);
                }
                if (Parent != "")
                {
                    DeleteEmptyLots(Parent);
                }
            }
        }

        public static int GetTotalMeasurementCount()
        {
            return GetTotalMeasurementCount(LotUtils.Root, false);
        }

        public static int GetTotalMeasurementCount(string aFolder)
        {
            int cnt = 0;
            string[] folders = Directory.GetDirectories(aFolder);
            for (int index = 0; index < folders.Length; index++)
            {
                foreach(string file in Directory.GetFiles(folders[index]))
                {
                    // Matches ".f750dat" at the end of the name without regard to case. Only files
                    // in subfolders are counted, not files in aFolder itself.
                    if (file.Length > 8 && file.Substring(file.Length - 8).ToLower().Equals(".f750dat"))
                    {
                        cnt++;
                    }
                }
                cnt += GetTotalMeasurementCount(folders[index]);
            }
            return cnt;
        }

        private static int GetTotalMeasurementCount(string aFolder, bool aFindFirstFolderWithStats)
        {
            int cnt = 0;
            // Sums the index-0 record counts of the root and its immediate children only. Because
            // ancestors hold cumulative counts, going deeper would count measurements twice.
            cnt += LotUtils.GetStats(aFolder, 0, false).RecordCount;
            string[] folders = Directory.GetDirectories(aFolder);
            for (int index = 0; index < folders.Length; index++)
            {
                cnt += LotUtils.GetStats(folders[index], 0, false).RecordCount;
            }
            return cnt;
        }

        public static LotStats GetStats(string aFullLotPath, int aOrdinal)
        {
            return GetStats(aFullLotPath, aOrdinal, false);
        }

        public static LotStats GetStats(string aFullLotPath, int aOrdinal, bool aRecusive)
        {
            LotStats r = new LotStats();
            string filename = StringUtils.Replace(aFullLotPath + @"\Stats_" + aOrdinal + ".dat", "\\\\", "\\");
            if (File.Exists(filename))
            {
                r.Exists = true;
                FileStream fs = File.OpenRead(filename);
                r.RecordCount = BitUtils.ToUShort(fs);
                r.Predictions = new float[r.RecordCount];
                // A single record has an SD of 0, because the n−1 formula would divide by zero.
                if (r.RecordCount == 1)
                {
                    r.Avg = (float)BitUtils.ToFloat(fs);
                    r.SD = 0;
                    r.Max = r.Avg;
                    r.Min = r.Avg;
                    r.Predictions = new float[] { r.Avg };
                }
                else if (r.RecordCount > 1)
                {
                    //Get Avg, Sd, Max, and Min
                    float min = float.MaxValue;
                    float max = float.MinValue;
                    float value = 0f;
                    float sum = 0f;
                    for (int i = 0; i < r.RecordCount; i++)
                    {
                        //Read predictions and calc. stats at same time
                        value = BitUtils.ToFloat(fs);
                        r.Predictions[i] = value;
                        sum += value;
                        if (value < min)
                            min = value;
                        if (value > max)
                            max = value;
                    }
                    float avg = (float)sum / r.RecordCount;
                    // This is a second pass over the values, measured against the finished mean.
                    // It divides by n−1, which gives the sample standard deviation.
                    fs.Seek(2, SeekOrigin.Begin);
                    double variance = 0f;
                    for (int i = 0; i < r.RecordCount; i++)
                    {
                        variance += System.Math.Pow(((BitUtils.ToFloat(fs)) - avg), 2);
                    }
                    variance = variance / (r.RecordCount - 1);
                    r.Avg = avg;
                    r.SD = (float)System.Math.Sqrt(variance);
                    r.Min = min;
                    r.Max = max;
                }
                fs.Close();
            }
            // A stats file already counts its whole subtree (AddStats updates every ancestor), so
            // the subfolders are added only where this folder has none.
            if (aRecusive && !r.Exists)
            {
                string[] folders = Directory.GetDirectories(aFullLotPath);
                for (int i = 0; i < folders.Length; i++)
                {
                    // Only RecordCount is added from the subfolders, while Avg, SD, Min and Max
                    // describe this folder alone.
                    r.RecordCount += GetStats(folders[i], aOrdinal, true).RecordCount;
                }
            }
            return r;
        }
    }
}
