/*
 * Edits the date and time one digit at a time and sets the clock from the result. The static Value
 * holds twelve digits in MMddyyyyHHmm order. CursorX is the digit being edited, and CursorY is
 * that digit's index in Characterset; DatePrompt reads the same fields to draw. Up and Down cycle
 * the digit, while Right moves on and, past the last digit, validates and applies the value. Left
 * moves back and, before the first digit, leaves without changes. An invalid value shows a modal
 * error that the next key resolves.
 */
using Core.Hardware;
using Core.Screens;
using Core.Text.Menus.Setup.SetDateTime;
using Core.UI;
using Core.Utils;
using GHI.OSHW.Hardware;
using Microsoft.SPOT.Hardware;
using System;

namespace UI.Menus.Setup
{
	internal class SetDate : IMenu
	{
		private string[] mMenuItems = new string[] { " " };

		private AbstractBaseClass language;

		public static int CursorX;

		public static int CursorY;

		public static char[] Characterset;

		public static char[] Value;

		public static bool ErrorShown;

		static SetDate()
		{
			SetDate.CursorX = 0;
			SetDate.CursorY = 0;
			SetDate.Characterset = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
			SetDate.Value = DateTime.Now.ToString("MMddyyyyHHmm").ToCharArray();
			SetDate.ErrorShown = false;
		}

		public SetDate()
		{
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH)
			{
				this.language = new English();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE)
			{
				this.language = new Portuguese();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE)
			{
				this.language = new Chinese();
				return;
			}
			if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH)
			{
				this.language = new Spanish();
			}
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
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				KeyPad.PlaySound();
				// After an error, Left goes back to editing with the cursor on the last digit.
				if (SetDate.ErrorShown)
				{
					SetDate.ErrorShown = false;
					Drawing.ClearScreenBuffer(false);
					DatePrompt.DrawText(this.language.SET_DATE_TIME_PROMPT);
					SetDate.CursorX = SetDate.Value.Length - 1;
					DatePrompt.Draw();
					return;
				}
				SetDate.CursorX = SetDate.CursorX - 1;
				if (SetDate.CursorX < 0)
				{
					MenuController.Setup(new UI.Menus.Setup.Menu());
					MenuController.Draw();
					return;
				}
				if (SetDate.CursorX < SetDate.Value.Length - 1)
				{
					// The old cursor cell is repainted plain, then the new one is drawn
					// highlighted.
					DatePrompt.Draw(SetDate.CursorX + 1);
					SetDate.CursorY = Array.IndexOf(SetDate.Characterset, SetDate.Value[SetDate.CursorX]);
				}
				DatePrompt.Draw();
				return;
			}
			if (aKeyCode == KeyPad.KeyCode.Right)
			{
				if (SetDate.ErrorShown)
				{
					SetDate.ErrorShown = false;
					Beeper.On(250);
					MenuController.Setup(new UI.Menus.Setup.Menu());
					MenuController.Draw();
					return;
				}
				SetDate.CursorX = SetDate.CursorX + 1;
				KeyPad.PlaySound();
				if (SetDate.CursorX == SetDate.Value.Length)
				{
					Processing.Draw();
					bool invalid = false;
					DateTime now = DateTime.Now;
					// Any failure, from a range check or from DateTime, marks the value invalid. A
					// zero month or day, or a day past the month's end, passes these checks but
					// makes the DateTime constructor throw. For example, 02302024 gives 30
					// February and is rejected.
					try
					{
						int hour = int.Parse(new string(SetDate.Value, 8, 2));
						if (hour > 23)
						{
							throw new Exception();
						}
						int minute = int.Parse(new string(SetDate.Value, 10, 2));
						if (minute > 59)
						{
							throw new Exception();
						}
						int month = int.Parse(new string(SetDate.Value, 0, 2));
						if (month > 12)
						{
							throw new Exception();
						}
						int day = int.Parse(new string(SetDate.Value, 2, 2));
						if (day > 31)
						{
							throw new Exception();
						}
						int year = int.Parse(new string(SetDate.Value, 4, 4));
						if (year > 2300 || year < 1800)
						{
							throw new Exception();
						}
						now = new DateTime(year, month, day, hour, minute, 0);
						// Sets both the hardware RTC and the system time. Then lastKeypress is
						// restamped with a tick count from the new clock.
						RTC.Initialize();
						RTC.SetTime(now);
						Utility.SetLocalTime(now);
						Core.Environment.lastKeypress = DateTime.Now.Ticks;
					}
					catch
					{
						invalid = true;
					}
					if (invalid)
					{
						ErrorMessage.Draw(this.language.INVALID_DATE_TIME, ErrorMessage.MessageType.Modal);
						SetDate.ErrorShown = true;
						Beeper.On(250);
						return;
					}
					MenuController.Setup(new UI.Menus.Setup.Menu());
					MenuController.Draw();
					return;
				}
				if (SetDate.CursorX > 0)
				{
					// Unhighlights the cell just left. CursorY is reloaded so Up and Down continue
					// from the new digit's value.
					DatePrompt.Draw(SetDate.CursorX - 1);
					SetDate.CursorY = Array.IndexOf(SetDate.Characterset, SetDate.Value[SetDate.CursorX]);
					DatePrompt.Draw();
					return;
				}
			}
			else
			{
				if (aKeyCode == KeyPad.KeyCode.Down)
				{
					if (SetDate.ErrorShown)
					{
						Beeper.On(250);
						return;
					}
					// Down wraps from '0' to '9' (CursorY of -1 becomes 9), and Up wraps from '9'
					// to '0'. The digit is written back into Value before the redraw.
					SetDate.CursorY = SetDate.CursorY - 1;
					if (SetDate.CursorY == -1)
					{
						SetDate.CursorY = SetDate.Characterset.Length - 1;
					}
					SetDate.Value[SetDate.CursorX] = SetDate.Characterset[SetDate.CursorY];
					KeyPad.PlaySound();
					DatePrompt.Draw();
					return;
				}
				if (aKeyCode == KeyPad.KeyCode.Up)
				{
					if (SetDate.ErrorShown)
					{
						Beeper.On(250);
						return;
					}
					SetDate.CursorY = SetDate.CursorY + 1;
					if (SetDate.CursorY == SetDate.Characterset.Length)
					{
						SetDate.CursorY = 0;
					}
					SetDate.Value[SetDate.CursorX] = SetDate.Characterset[SetDate.CursorY];
					KeyPad.PlaySound();
					DatePrompt.Draw();
				}
			}
		}
	}
}
