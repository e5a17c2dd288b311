/*
 * Shows the four keypad sound levels as a menu, highlighting the row that matches the stored
 * level. Up and Down only move the highlight. Right writes the highlighted row back as the level,
 * saves settings and returns to the setup Menu. Left returns to the setup Menu without changing
 * anything.
 */
using Core.Hardware;
using Core.Screens;
using Core.UI;
using Core.Utils;
using System;

namespace UI.Menus.Setup
{
	internal class KeypadSounds : IMenu
	{
		private string[] mMenuItems;

		/// <summary>
		/// The 1-based row that DefaultItem reports. Each constructor call resets it from the
		/// stored level, and Right updates it after saving.
		/// </summary>
		private static int CurrentSelectedItem = 1;

		/// <summary>
		/// The stored sound level (0–3) maps to a 1-based row. For example, Sounds = 2 selects row
		/// 3, DEFAULT.
		/// </summary>
		public KeypadSounds()
		{
			KeypadSounds.CurrentSelectedItem = 1 + Core.Environment.KeyPad.Sounds;
			Core.Text.Menus.Setup.KeypadSounds.AbstractBaseClass language = null;
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH)
			{
				language = new Core.Text.Menus.Setup.KeypadSounds.English();
			}
			else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE)
			{
				language = new Core.Text.Menus.Setup.KeypadSounds.Portuguese();
			}
			else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE)
			{
				language = new Core.Text.Menus.Setup.KeypadSounds.Chinese();
			}
			else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH)
			{
				language = new Core.Text.Menus.Setup.KeypadSounds.Spanish();
			}
			// The order must match the stored level: 0 DISABLED, 1 QUIET, 2 DEFAULT, 3 LOUD.
			this.mMenuItems = new string[] { language.DISABLED, language.QUIET, language.DEFAULT, language.LOUD };
			language = null;
		}

		public int DefaultItem()
		{
			return KeypadSounds.CurrentSelectedItem;
		}

		public string[] MenuItems()
		{
			return this.mMenuItems;
		}

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			// Leaves without touching the stored level, so any rows scrolled through are
			// discarded.
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				MenuController.Setup(new Menu());
				MenuController.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				// The saving message and sound come before the write. The same value is set in
				// memory and in Settings, then Settings.Save is called.
				GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING, false, null);
				Beeper.SoundCode(Beeper.SOUND_SAVING);
				// Row 1–4 is converted back to the stored level 0–3. It is saved under
				// "Device.Keypad.Sounds".
				Core.Environment.KeyPad.Sounds = (byte)(MenuController.CurrentMenuItem - 1);
				Settings.Write("Device.Keypad.Sounds", Core.Environment.KeyPad.Sounds);
				Settings.Save();
				// Keeps the saved row so DefaultItem matches the new level.
				KeypadSounds.CurrentSelectedItem = MenuController.CurrentMenuItem;
				MenuController.Setup(new Menu());
				MenuController.Draw();
				return;
			}
			// Up and Down change only MenuController's current row; nothing is stored until Right.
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
