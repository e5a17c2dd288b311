/*
 * Wi-Fi setup menu whose entries depend on whether the ESP32 module is enabled: a state entry
 * labelled with the current state, plus a networks entry only while it is enabled. Choosing
 * networks shows a processing screen, initialises a new Esp32 instance, fetches the network list
 * and deinitialises it, then either opens the network list menu or beeps three times and shows a
 * no-networks message. Choosing the state entry opens the enable submenu. Left goes to the main
 * menu once when ReturnToMainMenu is set, and otherwise to the setup menu.
 */
using System;
using System.Threading;
using Core.Utils;
using Core.UI;
using Core.Hardware;
using Core.Text.Menus.Setup.Wifi;
using Microsoft.SPOT;
using Core;
using Core.Screens;
using UI.Menus.Setup.GPSReceiver;
using Microsoft.SPOT.Hardware;


namespace UI.Menus.Setup.Wifi
{
    using static Core.Text.Phrases;
    class Menu : IMenu
    {
        private string[] mMenuItems = new string[] {};

        /// <summary>
        /// Last chosen item; static, so a new instance's DefaultItem highlights it.
        /// </summary>
        static int CurrentSelectedItem = 1;

        /// <summary>
        /// When set, the next Left goes to the main menu; it is cleared on use, so only one Left is
        /// redirected.
        /// </summary>
        public static bool ReturnToMainMenu = false;

        AbstractBaseClass language;

        public Menu()
        {
            if (OldSettings.Language == Language.ENGLISH)
            {
                language = new English();
            }
            else if (OldSettings.Language == Language.PORTUGUESE)
            {
                language = new Portuguese();
            }
            else if (OldSettings.Language == Language.CHINESE)
            {
                language = new Chinese();
            }
            else if (OldSettings.Language == Language.SPANISH)
            {
                language = new Spanish();
            }
        }

        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        /// <summary>
        /// Rebuilt on every call so the labels follow the current enabled flag; with Wi-Fi disabled
        /// the list has one entry.
        /// </summary>
        public string[] MenuItems()
        {
            if (Core.Hardware.Esp32.Enabled)
            {
                mMenuItems = new string[] { language.WIFI_STATE + " (" + language.ENABLED + ")", language.NETWORKS };
            }
            else
            {
                mMenuItems = new string[] { language.WIFI_STATE + " (" + language.DISABLED + ")" };
            }
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            // If a key arrives before MenuItems has been called, the list is built here so the
            // index lookups below have entries.
            if (mMenuItems.Length == 0)
            { 
                mMenuItems = MenuItems();
            }
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                if (ReturnToMainMenu)
                {
                    ReturnToMainMenu = false;
                    MenuController.Setup(new MainMenu());
                    MenuController.Draw();
                }
                else
                {
                    MenuController.Setup(new UI.Menus.Setup.Menu());
                    MenuController.Draw();
                }
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                // Entries are matched by substring because the state label carries the state in
                // parentheses after WIFI_STATE.
                if (mMenuItems[MenuController.CurrentMenuItem - 1].IndexOf(language.NETWORKS) > -1)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    Processing.Draw();
                    Esp32 esp = new Esp32();
                    esp.Init();
                    string[] networkList = esp.GetNetworks();
                    esp.Deinit();
                    // An empty scan leaves the current menu in place after the beeps and message.
                    if (networkList.Length > 0)
                    {
                        // The scan result is placed in the static list before the networks menu is
                        // constructed.
                        Networks.Menu.Networks = networkList;
                        Drawing.ClearScreenBuffer();
                        CurrentSelectedItem = MenuController.CurrentMenuItem;
                        IMenu menu = new Networks.Menu();
                        MenuController.Setup(menu);
                        MenuController.Draw();
                    }
                    else
                    {
                        Beeper.On(50);
                        Thread.Sleep(100);
                        Beeper.On(50);
                        Thread.Sleep(100);
                        Beeper.On(50);
                        Thread.Sleep(100);
                        GenericMessage.DrawCentered(language.NO_NETWORKS_FOUND, true);
                        MenuController.Draw();
                    }
                }
                else if (mMenuItems[MenuController.CurrentMenuItem - 1].IndexOf(language.WIFI_STATE) > -1)
                {
                    CurrentSelectedItem = MenuController.CurrentMenuItem;
                    MenuController.Setup(new Enabled.Menu());
                    MenuController.Draw();
                }
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
            }
        }
    }
}
