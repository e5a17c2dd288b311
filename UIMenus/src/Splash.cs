/*
 * Start screen that waits for a key: Right opens the main menu and Left redraws the splash screen.
 * The single blank item only gives the menu controller something to list.
 */
using Core.Hardware;
using Core.Screens;
using Core.UI;
using System;

namespace UI.Menus
{
	public class Splash : IMenu
	{
		private string[] mMenuItems;

		public Splash()
		{
			this.mMenuItems = new string[] { " " };
		}

		public int DefaultItem()
		{
			return 1;
		}

		public string[] MenuItems()
		{
			return this.mMenuItems;
		}

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				MenuController.Setup(new UI.Menus.MainMenu());
				MenuController.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				(new Core.Screens.Splash()).Draw(true, true);
			}
		}
	}
}
