/*
 * Copies a language table from Languages.dat on the SD card into internal and external flash, and
 * reports on both sources. HasLanguagesFile checks that the file exists. HasLanguagesInFlash reads
 * a two-byte value from internal flash. LoadLanguagesFile erases flash, then streams each record
 * out of the file while widening a progress bar. It deletes the file at the end.
 */
using Core.Hardware;
using System.IO;

namespace Core.Utils
{
    /// <summary>
    /// A collection of utils for working with flash memories.
    /// </summary>
    public class FlashUtils
    {
        /// <summary>
        /// Checks if the SD Card has a languages file.
        /// </summary>
        /// <returns>True if the SD Card has a language file in it, false otherwise.</returns>
        public bool HasLanguagesFile()
        {
            return File.Exists(Environment.RootFolder + "Languages.dat");
        }

        /// <summary>
        /// Checks the internal flash for languages.
        /// </summary>
        /// <returns>True if the internal flash has languages from the last time it was booted, false otherwise.</returns>
        public bool HasLanguagesInFlash()
        {
            byte[] dataSize = new byte[2];
            // Two bytes are read, with 66 and 0 as the other arguments. Their ushort value alone
            // decides the result.
            InternalFlash.Read(dataSize, 66, 0, dataSize.Length);
            ushort size = BitUtils.ToUShort(dataSize);
            // Only 0xFFFF counts as absent; any other value, zero included, returns true.
            if (size == 0xFFFF)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the languages file from SD Card into internal flash and external flash.
        /// </summary>
        public void LoadLanguagesFile()
        {
            // Without the file, the method returns without erasing or writing anything.
            if (File.Exists(Environment.RootFolder + "Languages.dat"))
            {
                bool skipExternalFlash = false;
                // If the flag file is present, external flash is neither erased nor written, but
                // internal flash still is.
                if (File.Exists(Environment.RootFolder + "SkipExternalFlash.flag"))
                {
                    skipExternalFlash = true;
                }

                // The file is read in order: a two-byte record count, then for each record a
                // two-byte value followed by two 512-byte blocks, which is 1026 bytes per record.
                FileStream file = File.OpenRead(Environment.RootFolder + "Languages.dat");
                byte[] languageEnglish = new byte[512];
                byte[] languageEnglishUS = new byte[512];
                byte[] strSize = new byte[2];
                uint contentIndex = 0;
                byte[] indexInBytes = new byte[2];
                uint startIndex = 0;

                // The bar is drawn 10 wide after the file opens, 20 wide after erasing, and then
                // 20 + strIndex * 379 / stringsSize wide during the copy.
                DrawingUtils.DrawRectangle(0, 140, 10, 54, true, DrawingUtils.PixelColor.White);
                Display.Update(Display.Buffer);

                InternalFlash.EraseSectors();

                uint pageAddress = 2304000;
                file.Read(strSize, 0, strSize.Length);
                ushort stringsSize = BitUtils.ToUShort(strSize);

                if (!skipExternalFlash)
                {
                    // Steps of 256000 from 2304000 reach exactly 64000000 after 241 steps, so 242
                    // pages are erased. Only the first and last calls set a flag.
                    for (uint i = pageAddress; i <= 64000000; i += 256000)
                    {
                        if (i == pageAddress)
                        {
                            ExternalFlash.ErasePage(i, true, false);
                        }
                        else if (i == 64000000)
                        {
                            ExternalFlash.ErasePage(i, false, true);
                        }
                        else
                        {
                            ExternalFlash.ErasePage(i, false, false);
                        }
                    }
                }

                DrawingUtils.DrawRectangle(0, 140, 20, 54, true, DrawingUtils.PixelColor.White);
                Display.Update(Display.Buffer);

                // With 0 records this is a float division by zero, which gives infinity instead of
                // throwing, and the loop does not run.
                float percentProgress = 379.0f / stringsSize;
                int updateProgressBar = 0;

                for (ushort strIndex = 0; strIndex < stringsSize; strIndex++)
                {
                    // An exception in one record is dropped by the empty catch, and the loop
                    // continues with the next index.
                    try
                    {
                        // The counter is checked before it is incremented, so the first redraw
                        // happens at strIndex 15. With 1000 records that gives a width of 20 + 15
                        // * 0.379 = 25.685, cast to 25.
                        if (updateProgressBar == 15)
                        {
                            DrawingUtils.DrawRectangle(0, 140, (int)(20f + (strIndex * percentProgress)),
                                                       54, true, DrawingUtils.PixelColor.White);
                            Display.Update(Display.Buffer);
                            updateProgressBar = 0;
                        }
                        updateProgressBar += 1;

                        file.Read(strSize, 0, strSize.Length);
                        // The stored value is doubled, so a 5 in the file becomes 10.
                        contentIndex = (uint)(BitUtils.ToUShort(strSize) * 2);
                        indexInBytes = BitUtils.GetBytes(strIndex);

                        // Index 0 sets only the first flag and the final index sets only the
                        // second, the same pattern as the erase loop.
                        if (strIndex == 0)
                        {
                            InternalFlash.Write(indexInBytes, contentIndex, 0, 2, true, false);
                        }
                        else if (strIndex == stringsSize - 1)
                        {
                            InternalFlash.Write(indexInBytes, contentIndex, 0, 2, false, true);
                        }
                        else
                        {
                            InternalFlash.Write(indexInBytes, contentIndex, 0, 2, false, false);
                        }

                        file.Read(languageEnglish, 0, languageEnglish.Length);
                        file.Read(languageEnglishUS, 0, languageEnglishUS.Length);

                        // Each record occupies 0x400 bytes from pageAddress. For strIndex 2 that
                        // is 2304000 + 2048 = 2306048, with the second block at 2306560.
                        startIndex = pageAddress + (strIndex * 0x400u);

                        if (!skipExternalFlash)
                        {
                            if (strIndex == 0)
                            {
                                ExternalFlash.WritePage(startIndex, languageEnglish, 10, true, true, false);
                                ExternalFlash.WritePage(startIndex + 512, languageEnglishUS, 10, true, true, false);
                            }
                            else if (strIndex == stringsSize - 1)
                            {
                                ExternalFlash.WritePage(startIndex, languageEnglish, 10, true, false, true);
                                ExternalFlash.WritePage(startIndex + 512, languageEnglishUS, 10, true, false, true);
                            }
                            else
                            {
                                ExternalFlash.WritePage(startIndex, languageEnglish, 10, true, false, false);
                                ExternalFlash.WritePage(startIndex + 512, languageEnglishUS, 10, true, false, false);
                            }
                        }
                    }
                    catch { }
                }
                // Because the file is deleted, a later call finds no file and does nothing.
                file.Close();
                File.Delete(Environment.RootFolder + "Languages.dat");
            }
        }
    }
}
