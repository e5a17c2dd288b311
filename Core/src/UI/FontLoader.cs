/*
 * Copies language data from Languages.dat in the root folder into flash, showing a growing
 * progress bar. The file holds a 2-byte record count, then records of a 2-byte key followed by two
 * 512-byte pages. Each record's index is written as 2 bytes into internal flash at twice its key.
 * Unless SkipExternalFlash.flag exists, its 1024 bytes also go to external flash at a base address
 * plus index times 1024. HasLanguagesInFlash reads one of those internal index slots to tell
 * whether data is present.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Core.Hardware;
using Core.Screens;
using System.Text;
using Core.Utils;
using Core.Text;

namespace Core.UI {
    public class FontLoader {

        public static bool HasLanguagesFile() {
            return File.Exists(Environment.RootFolder + "Languages.dat");
        }

        public static bool HasLanguagesInFlash() {
            byte[] buffer = new byte[2];
            InternalFlash.Read(buffer, 66u, 0, buffer.Length);
            // Offset 66 is the index slot of key 33 (33 * 2); only the value 65535, both bytes
            // 0xFF, counts as no data.
            ushort marker = BitUtils.ToUShort(buffer);
            if (marker == 65535) {
                return false;
            }
            return true;
        }

        public void LoadToFlash() {
            if (File.Exists(Environment.RootFolder + "Languages.dat")) {
                bool skipExternalFlash = false;
                if (File.Exists(Environment.RootFolder + "SkipExternalFlash.flag")) {
                    skipExternalFlash = true;
                }
                FileStream stream = File.OpenRead(Environment.RootFolder + "Languages.dat");
                byte[] firstPage = new byte[512];
                byte[] secondPage = new byte[512];
                byte[] header = new byte[2];
                uint internalAddress = 0u;
                byte[] indexBytes = new byte[2];
                uint pageAddress = 0u;
                Drawing.DrawRectangle(0, 140, 10, 54, true, Drawing.PixelColor.White);
                Display.Update(Display.Buffer);
                InternalFlash.EraseSectors();
                uint baseAddress = 2304000u;
                stream.Read(header, 0, header.Length);
                ushort count = BitUtils.ToUShort(header);
                uint eraseAddress;
                if (!skipExternalFlash) {
                    // The erase covers 242 steps, from the base up to 64000000 in steps of 256000;
                    // the first call passes (true, false), the last (false, true), and the rest
                    // (false, false), the same first/last pattern the writes below use.
                    for (eraseAddress = baseAddress; eraseAddress <= 64000000; eraseAddress += 256000) {
                        if (eraseAddress == baseAddress) {
                            ExternalFlash.ErasePage(eraseAddress, true, false);
                        } else if (eraseAddress == 64000000) {
                            ExternalFlash.ErasePage(eraseAddress, false, true);
                        } else {
                            ExternalFlash.ErasePage(eraseAddress, false, false);
                        }
                    }
                }
                Drawing.DrawRectangle(0, 140, 20, 54, true, Drawing.PixelColor.White);
                Display.Update(Display.Buffer);
                // The bar starts 10 and then 20 pixels wide and grows to at most 20 + 379 = 399,
                // redrawn every 15 records; e.g. count 758 gives a step of 0.5, so at index 15 it
                // is (int)27.5 = 27 wide.
                float progressStep = 379f / ((float)count);
                int progressCounter = 0;
                bool loaded = true;
                // With a count of 0 no record is read and the file is still deleted below.
                for (ushort index = 0; index < count; index++) {
                    // An exception in one record only clears loaded; the loop goes on with the
                    // next record.
                    try {
                        if (progressCounter == 15) {
                            Drawing.DrawRectangle(0, 140, (int)(20f + ((float)index) * progressStep), 54, true, Drawing.PixelColor.White);
                            Display.Update(Display.Buffer);
                            progressCounter = 0;
                        }
                        progressCounter++;
                        stream.Read(header, 0, header.Length);
                        // Key 33, for example, puts this record's index at internal address 66.
                        internalAddress = ((uint)(BitUtils.ToUShort(header))) * 2;
                        indexBytes = BitUtils.GetBytes(index);
                        if (index == 0) {
                            InternalFlash.Write(indexBytes, internalAddress, 0, 2, true, false);
                        } else if (index == count - 1) {
                            InternalFlash.Write(indexBytes, internalAddress, 0, 2, false, true);
                        } else {
                            InternalFlash.Write(indexBytes, internalAddress, 0, 2, false, false);
                        }
                        stream.Read(firstPage, 0, firstPage.Length);
                        stream.Read(secondPage, 0, secondPage.Length);
                        // E.g. index 3 writes at 2304000 + 3072 = 2307072 and its second page at
                        // 2307584.
                        pageAddress = baseAddress + ((uint)(index * 1024));
                        if (!skipExternalFlash) {
                            if (index == 0) {
                                ExternalFlash.WritePage(pageAddress, firstPage, 10, true, true, false);
                                ExternalFlash.WritePage(pageAddress + 512, secondPage, 10, true, true, false);
                            } else if (index == count - 1) {
                                ExternalFlash.WritePage(pageAddress, firstPage, 10, true, false, true);
                                ExternalFlash.WritePage(pageAddress + 512, secondPage, 10, true, false, true);
                            } else {
                                ExternalFlash.WritePage(pageAddress, firstPage, 10, true, false, false);
                                ExternalFlash.WritePage(pageAddress + 512, secondPage, 10, true, false, false);
                            }
                        }
                    } catch {
                        loaded = false;
                    }
                }
                stream.Close();
                // A record that failed keeps the file, so the next start loads the fonts again.
                if (loaded) File.Delete(Environment.RootFolder + "Languages.dat");
            }
        }
    }
}
