/*
 * Shows the current lot's subfolders, followed by its measurement files, so the user can walk the
 * lot tree and open a measurement. GetMenuItems builds the list and preselects the entry matching
 * Environment.CurrentFile. MenuItems caches that list until Environment.CurrentLot changes. Key
 * handling moves between lots by rewriting Environment.CurrentLot and CurrentFile and then
 * rebuilding through MenuItems. Draw hands the selected entry to the loaded app's display methods.
 * The static CurrentSelectedItem is one-based and is shared with MenuController.CurrentMenuItem,
 * which is kept in step on every move.
 */
using System;
using Microsoft.SPOT;
using System.IO;
using Core.UI;
using Core.Utils;
using Core.Hardware;
using Core;
using Environment = Core.Environment;

namespace UI.Menus.Lots
{
    public class Browse : IMenu
    {
        #region declarations
        public static int CurrentSelectedItem = 1;

        private string[] mMenuItems = new string[0];
        private string currentFile = "";
        private string currentFolder = "";
        #endregion

        #region constructor
        public Browse() { }
        #endregion

        #region methods

        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        /// <summary>
        /// Returns the upper-cased full paths, with folders first in sorted order, then measurement
        /// files with the highest index first. It also sets CurrentSelectedItem and
        /// MenuController.CurrentMenuItem.
        /// </summary>
        private static string [] GetMenuItems()
        {
            string[] newMenuItems = new string[0];
            string[] folders = new string[0];
            string[] files = new string[0];

            string root = LotUtils.GetFullLotPath(Environment.CurrentLot);

            folders = Directory.GetDirectories(root);
            files = Directory.GetFiles(root);

            FastSort.FastQuickSort(ref folders, true);

            // Holds at most 999 measurement indexes; count says how many are used.
            ushort[] measurementIndexes = new ushort[999];
            int count = 0;

            int i;
            for (i = 0; i < files.Length; i++ )
            {
                try
                {
                    // The extension test is case-insensitive and matches ".f750dat" anywhere in
                    // the path. A name whose digits fail to parse throws inside the try and is
                    // skipped. A match after the 999th also throws on the array store and is
                    // dropped.
                    if(files[i].ToLower().IndexOf(".f750dat") > -1)
                    {
                        // Only the digits of the file name are kept, so "M_7" and "M_007" both
                        // give index 7.
                        measurementIndexes[count] = (ushort)int.Parse(StringUtils.GetNumericCharacters(Path.GetFileNameWithoutExtension(files[i])));
                        count++;
                    }
                }
                catch { }
            }

            files = new string[count];

            int j;
            for (j = 0; j < files.Length; j++)
            {
                // The position is the count of indexes larger than this one, or equal and found
                // earlier, which sorts in descending order; for 3, 7 and 5 the files land as 7, 5, 3.
                ushort pos = 0;
                ushort curValue = measurementIndexes[j];
                int l;
                for (l = 0 ; l < count ; l ++)
                {
                    if (curValue < measurementIndexes[l] || (curValue == measurementIndexes[l] && l < j))
                        pos++;
                }
                // Each path is rebuilt from the index, padded to three digits, so a file found as
                // "M_7.f750dat" is listed as "M_007.f750dat" under root.
                files[pos] = root + "M_" + StringUtils.ZeroPadString(measurementIndexes[j], 3) + ".f750dat";
            }

            ushort totalFiles = (ushort)files.Length;
            int totalItemsToDisplay = totalFiles + folders.Length;

            newMenuItems = new string[totalItemsToDisplay];

            int z;
            for (z = 0; z < folders.Length; z++)
                newMenuItems[z] = folders[z].ToUpper();

            int y;
            for (y = folders.Length; y < (folders.Length + files.Length); y++)
                newMenuItems[y] = files[y - folders.Length].ToUpper();

            // Upper-casing both sides lets a path stored in any case reselect its entry. An empty
            // or unmatched CurrentFile gives -1, which selects the first entry.
            int curr = System.Array.IndexOf(newMenuItems, Environment.CurrentFile.ToUpper());

            if (curr > -1) CurrentSelectedItem = curr + 1;
            else CurrentSelectedItem = 1;

            MenuController.CurrentMenuItem = CurrentSelectedItem;

            return newMenuItems;
        }

        public string[] MenuItems()
        {
            // The list is rebuilt only when the lot has changed or the list is empty, so scrolling
            // within a lot reuses the cached paths.
            if ((currentFolder != Environment.CurrentLot) || mMenuItems.Length == 0)
            {
                currentFolder = Environment.CurrentLot;
                mMenuItems = new string[0];
                mMenuItems = GetMenuItems();
                // currentFile is set from the entry that GetMenuItems just preselected.
                if (mMenuItems.Length > 0) currentFile = mMenuItems[CurrentSelectedItem - 1];
            }

            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, System.DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                // At the root lot, Left leaves browsing and returns to the main menu with its
                // second item selected.
                if (LotUtils.IsRootFolder(LotUtils.GetFullLotPath(currentFolder)))
                {
                    MenuController.Render = true;
                    MainMenu.CurrentSelectedItem = 2;
                    MenuController.Setup(new MainMenu());
                    MenuController.Draw();
                    return;
                }

                // Going up one level stores the folder being left as CurrentFile. The rebuilt
                // parent list then finds it and keeps it selected.
                DirectoryInfo curLot = new DirectoryInfo(LotUtils.GetFullLotPath(Environment.CurrentLot));
                if (LotUtils.IsRootFolder(curLot.Parent.FullName))
                {
                    Environment.CurrentLot = "\\";
                    Environment.CurrentFile = curLot.FullName;
                }
                else
                {
                    Environment.CurrentLot = LotUtils.GetRelativeLotPath(curLot.Parent.FullName);
                    Environment.CurrentFile = curLot.FullName;
                }

                MenuItems();
                Draw();
                return;
            }

            if (aKeyCode == KeyPad.KeyCode.Right)
            {
                if (mMenuItems.Length == 0)
                    return;

                // The selection is read back from MenuController, because that is where the
                // current item is tracked.
                CurrentSelectedItem = MenuController.CurrentMenuItem;
                // An entry with no "." is treated as a folder; any entry that has one is treated
                // as a measurement file.
                if (mMenuItems[CurrentSelectedItem-1].IndexOf(".") == -1)
                {
                    Environment.CurrentLot = LotUtils.GetRelativeLotPath(mMenuItems[CurrentSelectedItem - 1]);
                    // Clearing CurrentFile makes the new folder open on its first entry.
                    Environment.CurrentFile = "";
                    MenuItems();
                    Draw();
                    return;
                }
                else
                {
                    Environment.CurrentLot = LotUtils.GetRelativeLotPath(Path.GetDirectoryName(mMenuItems[CurrentSelectedItem - 1]));
                    Environment.CurrentFile = mMenuItems[CurrentSelectedItem-1];
                    // Opening a file only records the lot and file and sets LoadMeasurementMenu;
                    // nothing is drawn here.
                    Environment.LoadMeasurementMenu = true;
                    return;
                }
            }

            if (aKeyCode == KeyPad.KeyCode.Up)
            {
                if (CurrentSelectedItem == 1)
                {
                    // At the top of the list the key beeps, but only when keypad sounds are
                    // enabled; the selection does not move.
                    if (Environment.KeyPad.Sounds > 0) Beeper.On(250);
                }
                else
                {
                    CurrentSelectedItem--;
                    MenuController.CurrentMenuItem = CurrentSelectedItem;
                    Environment.CurrentFile = mMenuItems[CurrentSelectedItem - 1];
                    Draw();
                }
            }

            if (aKeyCode == KeyPad.KeyCode.Down)
            {
                // At the last entry the key beeps instead of moving, for example at entry 5 of 5.
                if (CurrentSelectedItem == mMenuItems.Length)
                {
                    if (Environment.KeyPad.Sounds > 0) Beeper.On(250);
                }
                else
                {
                    CurrentSelectedItem++;
                    MenuController.CurrentMenuItem = CurrentSelectedItem;
                    Environment.CurrentFile = mMenuItems[CurrentSelectedItem - 1];
                    Draw();
                }
            }
        }

        public void Draw()
        {
            if (mMenuItems.Length == 0)
            {
                Core.Screens.GenericMessage.DrawCentered("No measurements to display.");
                return;
            }

            string filename = mMenuItems[CurrentSelectedItem - 1];

            if (filename.IndexOf(".") > -1)
            {
                try
                {
                    // The second argument counts from the end of the list: with 5 entries,
                    // selecting entry 1 passes 5 of 5 and selecting entry 5 passes 1 of 5.
                    Environment.CurrentApp.DisplayMeasurement(filename, (mMenuItems.Length - CurrentSelectedItem + 1), mMenuItems.Length);
                }
                catch
                {
                    // Any exception from the app's renderer is caught and shown as a message with
                    // the path, so browsing can continue.
                    Core.Screens.GenericMessage.DrawCentered("Error rendering: " + filename);
                }
            }
            else
            {
                try
                {
                    Environment.CurrentApp.DisplayLot(filename, (mMenuItems.Length - CurrentSelectedItem + 1), mMenuItems.Length);
                }
                catch
                {
                    Core.Screens.GenericMessage.DrawCentered("Error rendering: " + filename);
                }
            }
        }
        #endregion
    }
}
