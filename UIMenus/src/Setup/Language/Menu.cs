/*
 * Lets the user pick the interface language. The list position maps directly to the
 * Phrases.Language value by a cast, so the list order must stay in step with that enum.
 */
using Core.Hardware;
using Core.Screens;
using Core.Text;
using Core.UI;
using Core.Utils;
using System;
using UI.Menus.Setup;

namespace UI.Menus.Setup.Language
{
	internal class Menu : IMenu
	{
		private string[] mMenuItems;

		private static int CurrentSelectedItem = 1;

		public Menu()
		{
			this.mMenuItems = new string[] { Phrases.ENGLISH, Phrases.SPANISH, Phrases.PORTUGUESE, Phrases.CHINESE, Phrases.HEBREW };
			// Example: a stored language value of 2 highlights the third item.
			Menu.CurrentSelectedItem = (int)Core.Utils.OldSettings.Language + 1;
		}

		public int DefaultItem()
		{
			return Menu.CurrentSelectedItem;
		}

		public string[] MenuItems()
		{
			return this.mMenuItems;
		}

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				Menu.CurrentSelectedItem = 1;
				MenuController.Setup(new UI.Menus.Setup.Menu());
				MenuController.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				// The fifth entry only beeps and shows a message, and the setting is left
				// unchanged.
				if (MenuController.CurrentMenuItem == 5)
				{
					Beeper.On(250);
					GenericMessage.DrawCentered("חסר טקסט בשפה", true, "הקש על מקש כלשהו כדי להמשיך");
					MenuController.Draw();
					return;
				}
				// Item 1 gives value 0, and so on. The choice is written as a float, saved, and
				// applied to Phrases before returning to setup.
				Core.Utils.OldSettings.Language = (Phrases.Language)(MenuController.CurrentMenuItem - 1);
				Settings.Write("Device.Language", (float)Core.Utils.OldSettings.Language);
				Settings.Save();
				Phrases.Set(Core.Utils.OldSettings.Language);
				MenuController.Setup(new UI.Menus.Setup.Menu());
				MenuController.Draw();
				return;
			}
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
