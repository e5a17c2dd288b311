/*
 * Builds the top-level menu, with labels in the configured language, and routes Right presses to
 * the app list, measurement options, setup or the record browser. The items depend on whether an
 * app is loaded. With no app there is Load app and Setup, or Setup alone when no apps exist. With
 * an app loaded there are three or four items. Key handling matches the selected label text rather
 * than its position, so the item order can change without breaking dispatch. The static
 * CurrentSelectedItem keeps the selection between instances and is set before each Right-key
 * action runs.
 */
using System;
using Microsoft.SPOT;
using static Core.Text.Phrases;
using Core.UI;
using Core.Utils;
using Core.Screens;
using Core.Hardware;
using UI.Menus;
using UI.Menus.Lots;
using UI.Menus.Setup;
using Core;
using UI.Menus.Apps;
using Environment = Core.Environment;

namespace UI.Menus
{
    public class MainMenu : IMenu
    {
        #region declarations
        public static int CurrentSelectedItem = 1;

        private Core.Text.Menus.AbstractBaseClass language;
        private string[] mMenuItems;
        #endregion

        #region constructor
        public MainMenu()
        {
            #region load the specific language class
            // The language object supplies every label, and OnKeyDown compares against the same
            // object, so both must come from one instance.
            if (OldSettings.Language == Language.ENGLISH)
                this.language = new Core.Text.Menus.English();
            else if (OldSettings.Language == Language.PORTUGUESE)
                this.language = new Core.Text.Menus.Portuguese();
            else if (OldSettings.Language == Language.CHINESE)
                this.language = new Core.Text.Menus.Chinese();
            else if (OldSettings.Language == Language.SPANISH)
                this.language = new Core.Text.Menus.Spanish();
            #endregion

            #region load the menu structure
            if (Core.Environment.CurrentApp == null)
            {
                if (Core.Environment.Apps.Length > 0)
                {
                    this.mMenuItems = new string[2];
                    this.mMenuItems[0] = this.language.LOAD_APP;
                    this.mMenuItems[1] = this.language.SETUP;
                    return;
                }
                else
                {
                    this.mMenuItems = new string[1];
                    this.mMenuItems[0] = this.language.SETUP;
                    return;
                }
            }
            else
            {
                // The upload item is offered only when this hardware condition holds and the
                // loaded app asks for it; otherwise the list is the three-item form.
                if (Core.Environment.BoardVersion >= 5 || !Core.Environment.IsF750 || Esp32.Enabled)
                {
                    if (Core.Environment.CurrentApp != null && Core.Environment.CurrentApp.ShowUploadToFruitMaps == true)
                    {
                        this.mMenuItems = new string[4];
                        this.mMenuItems[0] = this.language.MEASUREMENT_OPTIONS;
                        this.mMenuItems[1] = this.language.BROWSE_RECORDS;
                        this.mMenuItems[2] = this.language.UPLOAD_TO_FRUITMAPS;
                        this.mMenuItems[3] = this.language.SETUP;
                    }
                    else
                    {
                        this.mMenuItems = new string[3];
                        this.mMenuItems[0] = this.language.MEASUREMENT_OPTIONS;
                        this.mMenuItems[1] = this.language.BROWSE_RECORDS;
                        this.mMenuItems[2] = this.language.SETUP;
                    }
                }
                else
                {
                    this.mMenuItems = new string[3];
                    this.mMenuItems[0] = this.language.MEASUREMENT_OPTIONS;
                    this.mMenuItems[1] = this.language.BROWSE_RECORDS;
                    this.mMenuItems[2] = this.language.SETUP;
                }
            }
            #endregion

            // A selection remembered from a longer list is pulled back to 2. For example, 4 from
            // the four-item list becomes 2 when only three items are built.
            if (CurrentSelectedItem > mMenuItems.Length)
                CurrentSelectedItem = 2;
        }
        #endregion

        #region methods
        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, System.DateTime aTimestamp)
        {
            // Left stores the selection and shows the app's splash screen, or the generic one when
            // no app is loaded.
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                CurrentSelectedItem = MenuController.CurrentMenuItem;

                if (Environment.CurrentApp != null) Environment.CurrentApp.ShowSplashScreen();
                else Utils.ShowSplash();
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                // The label at the one-based MenuController position is compared with each
                // language string to decide the action.
                if (mMenuItems[MenuController.CurrentMenuItem - 1] == this.language.LOAD_APP)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;

                    Apps.Menu appsMenu = new Apps.Menu();
                    Drawing.ClearScreenBuffer();
                    MenuController.Setup(appsMenu, false);
                    MenuController.Draw();

                    return;
                }
                else if (mMenuItems[MenuController.CurrentMenuItem - 1] == this.language.MEASUREMENT_OPTIONS)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    // Measurement options only raise LoadModelMenu and draw nothing; the next
                    // screen is left to the code watching that flag.
                    Environment.LoadModelMenu = true;
                    return;
                }
                else if (mMenuItems[MenuController.CurrentMenuItem - 1] == this.language.SETUP)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    // The setup menu's shared selection, page and visible item are reset, so it
                    // always opens on its first item.
                    ExtendedMenuBaseClass.CurrentSelectedItem = 1;
                    Setup.Menu.DefaultPage = 0;
                    Setup.Menu.DefaultVisibleItem = 1;
                    Setup.Menu setupMenu = new Setup.Menu();
                    Drawing.ClearScreenBuffer();
                    MenuController.Setup(setupMenu, false);
                    MenuController.Draw();
                    return;
                }
                else if (mMenuItems[MenuController.CurrentMenuItem - 1] == this.language.BROWSE_RECORDS)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    // Browsing starts only if a measurement file exists under the lot root. It
                    // begins at the root lot with no file selected, so the first entry is chosen.
                    if (Core.Utils.FileUtils.HasFiles(LotUtils.Root, ".f750dat"))
                    {
                        Browse browse = new Browse();
                        Core.Environment.CurrentLot = "\\";
                        Core.Environment.CurrentFile = "";
                        // Rendering by MenuController is turned off and Browse draws itself,
                        // because its screen comes from the loaded app.
                        MenuController.Render = false;
                        MenuController.Setup(browse);
                        browse.Draw();
                    }
                    else
                    {
                        Core.Screens.GenericMessage.DrawCentered("No measurements found!");
                        Beeper.On(300);
                        MenuController.Draw();
                    }
                    return;
                }

                // A selected label that matches none of the actions gives a short beep.
                Beeper.On(50);
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
                return;
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
                return;
            }
        }
        #endregion
    }
}
