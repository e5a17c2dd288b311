/*
 * Renders the date-and-time entry screen edited by SetDate. DrawText clears the buffer and draws
 * the prompt, the three help lines and the whole value as "MM/dd/yyyy HH:mm". Draw then repaints
 * one digit cell on that same row, highlighted when it is the cursor's cell. Both read the static
 * SetDate.Value and SetDate.CursorX, so SetDate must have set them before either is called.
 */
using Core.Hardware;
using Core.Text;
using Core.Utils;
using System;
using UI.Menus.Setup;

namespace Core.Screens
{
	using Core.Text.Menus.Setup.SetDateTime;
	internal class DatePrompt
	{
		public static void Draw()
		{
			DatePrompt.Draw(SetDate.CursorX);
		}

		/// <summary>
		/// Maps a digit index of the 12-character MMddyyyyHHmm value to an x offset: 13 pixels per
		/// digit plus 6 for each separator before it. Example: index 5, a year digit, gets 13*5 +
		/// 2*6 = 77, and index 10, the first minute digit, gets 130 + 12 + 6 + 6 = 154.
		/// </summary>
		public static void Draw(int aCursorX)
		{
			int colonWidth = 6;
			int spaceWidth = 6;
			int offsetX = 0;
			int slashWidth = 6;
			int cellWidth = 13;
			if (aCursorX > 9)
			{
				offsetX = cellWidth * aCursorX + slashWidth * 2 + spaceWidth + colonWidth;
			}
			else if (aCursorX > 7)
			{
				offsetX = cellWidth * aCursorX + slashWidth * 2 + spaceWidth;
			}
			else if (aCursorX > 3)
			{
				offsetX = cellWidth * aCursorX + slashWidth * 2;
			}
			else if (aCursorX <= 1)
			{
				offsetX = cellWidth * aCursorX;
			}
			else
			{
				offsetX = cellWidth * aCursorX + slashWidth;
			}
			// A cell other than the cursor's is drawn as dark text on white, and the cursor's cell
			// below is drawn inverted on black. Each call pushes the buffer to the display.
			if (aCursorX != SetDate.CursorX)
			{
				string value = new string(SetDate.Value[aCursorX], 1);
				Drawing.DrawRectangle(10 + offsetX, 83, cellWidth + 1, 29, true, Drawing.PixelColor.White);
				SmallFont.DrawString(ref Display.Buffer, value, 10 + offsetX + 1, 85, true);
				Display.Update(Display.Buffer);
				return;
			}
			string str = new string(SetDate.Value[aCursorX], 1);
			Drawing.DrawRectangle(10 + offsetX, 83, cellWidth + 1, 29, true, Drawing.PixelColor.Black);
			SmallFont.DrawString(ref Display.Buffer, str, 10 + offsetX + 1, 85, false);
			Display.Update(Display.Buffer);
		}

		public static void DrawText(string aPrompt)
		{
			AbstractBaseClass text = null;
			if (Utils.OldSettings.Language == Phrases.Language.ENGLISH)
			{
				text = new English();
			}
			else if (Utils.OldSettings.Language == Phrases.Language.PORTUGUESE)
			{
				text = new Portuguese();
			}
			else if (Utils.OldSettings.Language == Phrases.Language.CHINESE)
			{
				text = new Chinese();
			}
			else if (Utils.OldSettings.Language == Phrases.Language.SPANISH)
			{
				text = new Spanish();
			}
			Drawing.ClearScreenBuffer(true);
			// A newline at index 0 also takes the single-line path. Otherwise only the first two
			// split lines are drawn.
			if (aPrompt.IndexOf('\n') <= 0)
			{
				SmallFont.DrawString(ref Display.Buffer, aPrompt, 10, 10, true);
			}
			else
			{
				string[] lines = aPrompt.Split(new char[] { '\n' });
				SmallFont.DrawString(ref Display.Buffer, lines[0], 10, 10, true);
				SmallFont.DrawString(ref Display.Buffer, lines[1], 10, 40, true);
			}
			TinyFont.DrawString(ref Display.Buffer, text.SCROLL_UP_AND_DOWN_TO_CHANGE_VALUES, 20, 135, true);
			TinyFont.DrawString(ref Display.Buffer, text.SCROLL_RIGHT_PAST_THE_DATE_ENTERED_TO_CONTINUE, 20, 165, true);
			TinyFont.DrawString(ref Display.Buffer, text.SCROLL_LEFT_PAST_THE_DATE_ENTERED_TO_ABORT, 20, 195, true);
			string[] parts = new string[] { new string(SetDate.Value, 0, 2), "/", new string(SetDate.Value, 2, 2), "/", new string(SetDate.Value, 4, 4), " ", new string(SetDate.Value, 8, 2), ":", new string(SetDate.Value, 10, 2) };
			SmallFont.DrawString(ref Display.Buffer, string.Concat(parts), 10, 85, true);
		}
	}
}
