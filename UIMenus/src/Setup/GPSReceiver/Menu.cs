/*
 * Setup submenu for the GPS receiver. Its item list depends on whether GPS is enabled, and Right
 * opens the item picked by matching its text. Left returns to the setup menu or, if
 * ReturnToMainMenu is set, to the main menu and clears the flag. Choosing the status view hands
 * control to ViewStatus.Menu and starts its monitor thread, which runs until that menu's Left key
 * stops it.
 */
using Core.Hardware;
using Core.UI;
using Core.Utils;
using System;

namespace UI.Menus.Setup.GPSReceiver
{
	internal class Menu : IMenu
	{
		private Core.Text.Menus.Setup.GPSReceiver.AbstractBaseClass language;
		private string[] mMenuItems = new string[0];

		/// <summary>
		/// Kept across instances so DefaultItem reopens the list on the last entry opened with
		/// Right.
		/// </summary>
		private static int CurrentSelectedItem = 1;

		public static bool ReturnToMainMenu;

		public Menu()
		{
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH)
			{
				this.language = new Core.Text.Menus.Setup.GPSReceiver.English();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE)
			{
				this.language = new Core.Text.Menus.Setup.GPSReceiver.Portuguese();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE)
			{
				this.language = new Core.Text.Menus.Setup.GPSReceiver.Chinese();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH)
			{
				this.language = new Core.Text.Menus.Setup.GPSReceiver.Spanish();
			}
		}

		public int DefaultItem()
		{
			return Menu.CurrentSelectedItem;
		}

		public string[] MenuItems()
		{
			// With GPS disabled only the state item is listed, so the status view and the time
			// update cannot be reached.
			if (Core.Hardware.GPS.Enabled)
			{
				this.mMenuItems = new string[] { this.language.GPS_STATE_ENABLED, this.language.VIEW_STATUS, "Update Date\\Time using GPS" };
			}
			else
			{
				this.mMenuItems = new string[] { this.language.GPS_STATE_DISABLED };
			}
			return this.mMenuItems;
		}

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			// Builds the list if MenuItems has not filled it yet, because the key handling below
			// indexes it with the controller's 1-based CurrentMenuItem.
			if (this.mMenuItems.Length == 0)
			{
				this.mMenuItems = this.MenuItems();
			}
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				if (!Menu.ReturnToMainMenu)
				{
					MenuController.Setup(new UI.Menus.Setup.Menu());
					MenuController.Draw();
					return;
				}
				Menu.ReturnToMainMenu = false;
				MenuController.Setup(new MainMenu());
				MenuController.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				// Matched by substring, so any item containing the GPS_STATE text opens the state
				// submenu.
				if (this.mMenuItems[MenuController.CurrentMenuItem - 1].IndexOf(this.language.GPS_STATE) > -1)
				{
					Menu.CurrentSelectedItem = MenuController.CurrentMenuItem;
					MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Enabled.Menu());
					MenuController.Draw();
					return;
				}
				if (this.mMenuItems[MenuController.CurrentMenuItem - 1].IndexOf("Update Date\\Time using GPS") > -1)
				{
					Menu.CurrentSelectedItem = MenuController.CurrentMenuItem;
					MenuController.Setup(new UI.Menus.Setup.UpdateTimeFromGPS.Enabled.Menu());
					MenuController.Draw();
					return;
				}
				if (this.mMenuItems[MenuController.CurrentMenuItem - 1].Equals(this.language.VIEW_STATUS))
				{
					// Keys are ignored while the switch happens. The loop waits out any sleep
					// transition, and sleep is turned off before the monitor starts. The
					// ViewStatus menu is set up before the thread starts because its constructor
					// clears AbortGPSThread; a flag left true by an earlier abort would end the
					// new loop at once.
					Core.Environment.ignoreKeys = true;
					while (Core.Environment.SleepStateChanging)
					{
						System.Threading.Thread.Sleep(100);
					}
					Core.Environment.AllowSleep = false;
					Menu.CurrentSelectedItem = MenuController.CurrentMenuItem;
					MenuController.Setup(new UI.Menus.Setup.GPSReceiver.ViewStatus.Menu());
					Core.Screens.Processing.Draw();
					ViewStatus.Menu.gpsThread = new System.Threading.Thread(new System.Threading.ThreadStart(ViewStatus.Menu.gpsMonitor));
					ViewStatus.Menu.gpsThread.Priority = System.Threading.ThreadPriority.BelowNormal;
					ViewStatus.Menu.gpsThread.Start();
					Core.Environment.ignoreKeys = false;
					return;
				}
			}
			else
			{
				if (aKeyCode == KeyPad.KeyCode.Up)
				{
					MenuController.ScrollUp();
					return;
				}
				if (aKeyCode == KeyPad.KeyCode.Down)
				{
					MenuController.ScrollDown();
					return;
				}
			}
		}
	}
}
