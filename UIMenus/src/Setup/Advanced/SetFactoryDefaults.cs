/*
 * Confirmation screen for restoring factory defaults, with no items of its own. Left cancels back
 * to the advanced menu; Right shows a processing screen, saves factory defaults, beeps three
 * times, shows a confirmation message and reopens the advanced menu at its first entry.
 */
using System;
using Microsoft.SPOT;
using System.Threading;
using Core.Screens;
using Core.Hardware;
using Core.UI;
using Core.Utils;
using Microsoft.SPOT.Hardware;

namespace UI.Menus.Setup.Advanced
{
    class SetFactoryDefaults : IMenu
    {
        private string[] mMenuItems = new string[] { };

        public int DefaultItem()
        {
            return 1;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Processing.Draw();
                Core.Utils.Settings.SaveFactoryDefaults();
                Beeper.On(250);
                Thread.Sleep(100);
                Beeper.On(250);
                Thread.Sleep(100);
                Beeper.On(250);
                Thread.Sleep(100);
                GenericMessage.DrawCentered("Factory defaults have been set.", true);
                // Resets the remembered row and the selection before constructing the menu, so the
                // advanced menu reopens on its first entry.
                Menu.DefaultVisibleItem = 1;
                ExtendedMenuBaseClass.CurrentSelectedItem = 1;
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
        }
    }
}
