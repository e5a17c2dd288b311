/*
 * Lets the user pick an app from the list in Environment.Apps and load it, with the currently
 * loaded app preselected. On Right, the chosen file is read from the SD card and loaded as an
 * assembly, then initialised and its options loaded. The beeper stays on for the whole load. Both
 * exits remember the selected visible item in static fields, so the next instance opens on the
 * same item.
 */
using System;
using System.IO;
using Microsoft.SPOT;
using Microsoft.SPOT.IO;
using Core.UI;
using Core.Utils;
using Core.Hardware;
using Core.Screens;
using Core;
using UI.Menus.Setup;
using UI.Menus.Lots;
using UI.Menus;
using Environment = Core.Environment;

namespace UI.Menus.Apps
{
    public class Menu : ExtendedMenuBaseClass
    {
        #region declarations
        public static int DefaultVisibleItem = 1;
        public static int DefaultPage = 0;
        #endregion

        #region constructor
        public Menu()
        {
            CurrentSelectedVisibleItem = DefaultVisibleItem;
            CurrentPage = DefaultPage;
            CurrentSelectedItem = (DefaultPage * 8) + DefaultVisibleItem;

            allItems = Environment.Apps;
            // Preselects the currently loaded app, on its page; IndexOf returns -1 when none is
            // loaded or it is not in the list, so Max falls back to the first item.
            CurrentSelectedItem = System.Math.Max(System.Array.IndexOf(allItems, Environment.CurrentAppFilename) + 1, 1);
        }
        #endregion

        #region methods
        public override void OnLeft(string aCurrentMenuItemText)
        {
            // The page is reset to 0 on Left, so a later visit opens on the first page with the
            // remembered visible item.
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = 0;

            MenuController.Setup(new MainMenu());
            MenuController.Draw();
        }

        public override void OnRight(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = CurrentSelectedVisibleItem;
            DefaultPage = CurrentPage;

            Beeper.On();

            // MenuController.CurrentMenuItem is one-based, so item 1 maps to mMenuItems[0]; the
            // stored name has no extension, and ".app" is added when reading from the SD folder.
            Environment.CurrentAppFilename = mMenuItems[MenuController.CurrentMenuItem - 1];
            Environment.CurrentApp = null;

            byte[] buffer = File.ReadAllBytes(@"\SD\" + Environment.CurrentAppFilename + ".app");
            MemoryUtils.LoadAssembly(ref buffer);
            buffer = null;
            // CurrentApp was set to null just above, and Init is called on it here, so the
            // assembly load must leave the new app in CurrentApp or this line throws.
            Environment.CurrentApp.Init();

            Environment.CurrentApp.LoadOptions();

            Beeper.Off();
            // When LoadModelMenu is set, nothing is drawn here and the screen is left for the code
            // that reacts to that flag.
            if (Environment.LoadModelMenu == false)
            {
                MenuController.Setup(new MainMenu());
                MenuController.Draw();
            }
        }
        #endregion
    }
}
