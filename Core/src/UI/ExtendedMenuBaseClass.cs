using System;
using Core.Hardware;

namespace Core.UI
{
	/// <summary>
	/// Base menu class that pages long item lists to simplify the UI generating process
	/// </summary>
	public class ExtendedMenuBaseClass : IMenu
	{
		/// <summary>
		/// Positions counted from 1; -1 means nothing is selected yet and the list opens on the
		/// first page.
		/// </summary>
		public static int CurrentSelectedItem = -1;
		public static int CurrentSelectedVisibleItem = 1; // really only needed during clockMenu/dateSelectorMenu
		protected static int CurrentPage = 0;
		protected static int TotalPages = 0;
		protected bool hasSetVisibleItems;  // a bool to have this list only be gotten once
		protected string[] mMenuItems = new string[0];
		protected string[] allItems = new string[] { "(Empty menu)" };

		protected void Init()
		{
			// always reset by default, this make no assumptions
			CurrentSelectedVisibleItem = 1;
			// Every menu starts at its first item on page 0, since these values are static and are
			// shared by all menus.
			CurrentSelectedItem = 1; // to handle this here seems to solve a few defects
			CurrentPage = 0;

			// also reset the total page to awlays make sure we don't get some weird error when switching trying subequent menus
			TotalPages = 0;
			mMenuItems = new string[0];
		}

		public static void ResetDefaultItem()
		{
			CurrentSelectedItem = 1;
			CurrentSelectedVisibleItem = 1;
		}

		public int DefaultItem()
		{
			return CurrentSelectedVisibleItem;
		}

		public string[] MenuItems()
		{
			// only calculate current page if we haven't already this screen draw
			if (!hasSetVisibleItems)
			{
				if (allItems.Length == 0)
					return new string[0];

				// Whole pages plus one partial: 19 items give 2 + 1 = 3 pages.
				TotalPages = (allItems.Length / 8) + ((allItems.Length % 8) == 0 ? 0 : 1);

				/* Reset to page the menu item should be on which connected DefaultItem() (CurrentSelectedVisibleItem) */
				if (CurrentSelectedItem == -1)
				{
					CurrentPage = 0; // start on the first page
				}
				else
				{
					if (allItems.Length >= CurrentSelectedItem)
					{
						// Item 16 is on page 1 as row 8 and item 17 is on page 2 as row 1; a
						// remainder of 0 means the last row of the page before.
						CurrentPage = CurrentSelectedItem / 8;
						CurrentSelectedVisibleItem = CurrentSelectedItem % 8;
						if (CurrentSelectedVisibleItem == 0)
						{
							CurrentPage--;
							if (CurrentPage == -1)
								CurrentPage = 0;
							CurrentSelectedVisibleItem = 8;
						}
					}
				}

				// The last page holds only what remains: with 19 items page 2 has 3 rows.
				if ((CurrentPage + 1) == TotalPages)
					mMenuItems = new string[((allItems.Length % 8) == 0) ? 8 : (allItems.Length % 8)];
				else
					mMenuItems = new string[8]; // a page that isn't the last one is always full

				int lStartItem = CurrentPage * 8;

				Array.Copy(allItems, lStartItem, mMenuItems, 0, mMenuItems.Length);
			}

			return mMenuItems;
		}

		public virtual void OnLeft(string aCurrentMenuItemText)
		{
			Hardware.Beeper.On(200);
		}

		public virtual void OnRight(string aCurrentMenuItemText)
		{
			Hardware.Beeper.On(200);
		}

		// because this was the easiest way to intercept up and down to make the menu (pretend to, actually) scroll
		// and really track the next page/previous page it's on so the default item carries correctly
		public virtual void OnUp()
		{
			// user is on the first item, not the first page but the first item of the first page
			if (MenuController.CurrentMenuItem == 1 && CurrentPage > 0)
			{
				// Moving up from row 1 selects the last item of the previous page; for page 2 that
				// is item 16.
				CurrentSelectedItem = CurrentPage * 8;
				CurrentSelectedVisibleItem = 8; // last item on the page

				hasSetVisibleItems = false;
				mMenuItems = new string[0];
				CurrentPage--;

				MenuController.Draw();
			}
			else
			{
				// just scroll the human wrapping with one key press like we always do
				MenuController.ScrollUp();
			}
		}

		public virtual void OnDown()
		{
			// user is on the last item on the page, not the last item of the last page
			if (MenuController.CurrentMenuItem == 8 && CurrentPage < (TotalPages - 1))
			{
				CurrentSelectedVisibleItem = 1; // reset

				hasSetVisibleItems = false;
				mMenuItems = new string[0];
				CurrentPage++;
				// Moving down from row 8 selects the first item of the next page; for page 1 that
				// is item 9.
				CurrentSelectedItem = (CurrentPage * 8) + 1;

				MenuController.Draw();
			}
			else
			{
				// just scroll the human wrapping with one key press like we always do
				MenuController.ScrollDown();
			}
		}

		// API: IMenu

		public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
		{
			if (aKeyCode == KeyPad.KeyCode.Left)
			{
				// The visible row is kept so the same item is selected again when the menu is
				// redrawn.
				CurrentSelectedVisibleItem = MenuController.CurrentMenuItem;
				OnLeft(mMenuItems[MenuController.CurrentMenuItem - 1]);
			}
			else if (aKeyCode == KeyPad.KeyCode.Right)
			{
				CurrentSelectedVisibleItem = MenuController.CurrentMenuItem;
				OnRight(mMenuItems[MenuController.CurrentMenuItem - 1]);
			}
			else if (aKeyCode == KeyPad.KeyCode.Up)
			{
				OnUp();
			}
			else if (aKeyCode == KeyPad.KeyCode.Down)
			{
				OnDown();
			}
		}
	}
}
