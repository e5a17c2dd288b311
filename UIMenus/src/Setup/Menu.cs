/*
 * Top-level setup menu, paged through ExtendedMenuBaseClass with eight items per page. The static
 * DefaultVisibleItem and DefaultPage keep the highlighted position between visits: each Right
 * stores it before opening a submenu, and the constructor restores it when a submenu returns with
 * a new Menu. Right dispatches by comparing the selected text with the localized labels, so those
 * labels must be distinct. Factory setup is gated by a passcode whose acceptance lasts in a static
 * flag. The date entry seeds SetDate's shared state before handing over.
 */
using Core.Hardware;
using Core.Screens;
using Core.Text;
using Core.Text.Menus.Setup;
using Core.UI;
using Core.Utils;
using System;
using UI.Menus;
using UI.Menus.Setup.Advanced;
using UI.Menus.Setup.GPSReceiver;
using UI.Menus.Setup.Language;

namespace UI.Menus.Setup
{
	internal class Menu : ExtendedMenuBaseClass
	{
		public static int DefaultVisibleItem;

		public static int DefaultPage;

		/// <summary>
		/// Set by UpdateSetupPassword. Once true, the passcode is not asked again while the program
		/// runs.
		/// </summary>
		public static bool enteredPasscode;

		private Core.Text.Menus.Setup.AbstractBaseClass language;

		static Menu()
		{
			Menu.DefaultVisibleItem = 1;
			Menu.DefaultPage = 0;
			Menu.enteredPasscode = false;
		}

		public Menu()
		{
			ExtendedMenuBaseClass.CurrentSelectedVisibleItem = Menu.DefaultVisibleItem;
			ExtendedMenuBaseClass.CurrentPage = Menu.DefaultPage;
			// Example: page 1 with visible item 3 selects item 11 overall.
			ExtendedMenuBaseClass.CurrentSelectedItem = ExtendedMenuBaseClass.CurrentPage * 8 + Menu.DefaultVisibleItem;
			if (Core.Utils.OldSettings.Language == Phrases.Language.ENGLISH)
			{
				this.language = new Core.Text.Menus.Setup.English();
			}
			else if (Core.Utils.OldSettings.Language == Phrases.Language.PORTUGUESE)
			{
				this.language = new Core.Text.Menus.Setup.Portuguese();
			}
			else if (Core.Utils.OldSettings.Language == Phrases.Language.CHINESE)
			{
				this.language = new Core.Text.Menus.Setup.Chinese();
			}
			else if (Core.Utils.OldSettings.Language == Phrases.Language.SPANISH)
			{
				this.language = new Core.Text.Menus.Setup.Spanish();
			}
			// The wireless entry is left out only on an F750 with a board version below 5, which
			// gives seven items instead of eight.
			if (Core.Environment.BoardVersion >= 5 || !Core.Environment.IsF750)
			{
				this.allItems = new string[] { this.language.GPS_RECEIVER, this.language.WIRELESSNETWORK, this.language.DATE_AND_TIME, this.language.KEYPAD_SOUNDS, this.language.NOTIFICATION_SOUNDS, this.language.BACKLIGHT_INTENSITY, this.language.LANGUAGE, this.language.FACTORY_SETUP };
			}
			else
			{
				this.allItems = new string[] { this.language.GPS_RECEIVER, this.language.DATE_AND_TIME, this.language.KEYPAD_SOUNDS, this.language.NOTIFICATION_SOUNDS, this.language.BACKLIGHT_INTENSITY, this.language.LANGUAGE, this.language.FACTORY_SETUP };
			}
			// A remembered position past the end of the list, such as item 8 when only seven
			// exist, falls back to the first visible item.
			if (ExtendedMenuBaseClass.CurrentPage * 8 + ExtendedMenuBaseClass.CurrentSelectedVisibleItem > this.allItems.Length)
			{
				ExtendedMenuBaseClass.CurrentSelectedVisibleItem = 1;
			}
		}

		public override void OnLeft(string aCurrentMenuItemText)
		{
			Menu.DefaultVisibleItem = ExtendedMenuBaseClass.CurrentSelectedVisibleItem;
			// Leaving to the main menu keeps the visible item but resets the page to 0.
			Menu.DefaultPage = 0;
			MenuController.Setup(new UI.Menus.MainMenu());
			MenuController.Draw();
		}

		public override void OnRight(string aCurrentMenuItemText)
		{
			Menu.DefaultVisibleItem = ExtendedMenuBaseClass.CurrentSelectedVisibleItem;
			Menu.DefaultPage = ExtendedMenuBaseClass.CurrentPage;
			if (aCurrentMenuItemText.Equals(this.language.WIRELESSNETWORK))
			{
				MenuController.Setup(new UI.Menus.Setup.Wifi.Menu());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.GPS_RECEIVER))
			{
				MenuController.Setup(new UI.Menus.Setup.GPSReceiver.Menu());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.KEYPAD_SOUNDS))
			{
				MenuController.Setup(new KeypadSounds());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.NOTIFICATION_SOUNDS))
			{
				MenuController.Setup(new NotificationSounds());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.BACKLIGHT_INTENSITY))
			{
				MenuController.Setup(new BacklightIntensity());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.LANGUAGE))
			{
				MenuController.Setup(new UI.Menus.Setup.Language.Menu());
				MenuController.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.FACTORY_SETUP))
			{
				if (Menu.enteredPasscode)
				{
					MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
					ExtendedMenuBaseClass.CurrentSelectedVisibleItem = 1;
					MenuController.Draw();
					return;
				}
				// The input offers digits only and starts at "0000". The entry goes to
				// UpdateSetupPassword, and two menus are passed on for the input to switch to:
				// Advanced setup and a fresh setup menu.
				TextPromptValue passcodeValue = new TextPromptValue(new TextPromptValue.ValueChanged(Menu.UpdateSetupPassword));
				passcodeValue.Type = TextPromptValueType.String;
				GenericTextInput passcodeInput = new GenericTextInput(FontUtils.FontSize.Large, "0123456789".ToCharArray(), this.language.PASSCODE, "0000".ToCharArray(), passcodeValue, new UI.Menus.Setup.Advanced.Menu(), new Menu(), true);
				MenuController.Setup(passcodeInput);
				((GenericDataInput)passcodeInput).Draw(GenericDataInput.TextPromptDataType.AlphaNumeric);
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.DATE_AND_TIME))
			{
				// Editing starts from the current clock in MMddyyyyHHmm order, with the cursor on
				// the first month digit and CursorY at that digit's place in the character set.
				// The prompt text is drawn before the highlighted cell.
				SetDate.Value = DateTime.Now.ToString("MMddyyyyHHmm").ToCharArray();
				SetDate.CursorX = 0;
				SetDate.CursorY = Array.IndexOf(SetDate.Characterset, SetDate.Value[0]);
				MenuController.Setup(new SetDate());
				Drawing.ClearScreenBuffer(false);
				Core.Text.Menus.Setup.SetDateTime.AbstractBaseClass text = null;
				if (Core.Utils.OldSettings.Language == Phrases.Language.ENGLISH)
				{
					text = new Core.Text.Menus.Setup.SetDateTime.English();
				}
				else if (Core.Utils.OldSettings.Language == Phrases.Language.PORTUGUESE)
				{
					text = new Core.Text.Menus.Setup.SetDateTime.Portuguese();
				}
				else if (Core.Utils.OldSettings.Language == Phrases.Language.CHINESE)
				{
					text = new Core.Text.Menus.Setup.SetDateTime.Chinese();
				}
				else if (Core.Utils.OldSettings.Language == Phrases.Language.SPANISH)
				{
					text = new Core.Text.Menus.Setup.SetDateTime.Spanish();
				}
				DatePrompt.DrawText(text.SET_DATE_TIME_PROMPT);
				this.language = null;
				DatePrompt.Draw();
				return;
			}
			if (aCurrentMenuItemText.Equals(this.language.USBMODE))
			{
				GenericMessage.DrawMultiline("USB Mode", "Connecting...", new string[] { ".", ".", "." });
				Core.Environment.USBMode = true;
			}
		}

		/// <summary>
		/// Returns true only if the trimmed input equals the fixed setup code. A value that is not
		/// a string throws in the cast, and the catch turns that into false. On a match the flag is
		/// set and the visible item is reset to 1.
		/// </summary>
		public static bool UpdateSetupPassword(object value)
		{
			bool accepted = false;
			try
			{
				if (((string)value).Trim().Equals("1111"))
				{
					Menu.enteredPasscode = true;
					ExtendedMenuBaseClass.CurrentSelectedVisibleItem = 1;
					accepted = true;
				}
			}
			catch
			{
			}
			return accepted;
		}
	}
}
