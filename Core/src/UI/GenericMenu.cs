using System;
using Core.Hardware;
using Core.Utils;
using Core.Screens;
using Core.Text;

namespace Core.UI
{
    /// <summary>
    /// Single-choice list; the chosen text or "&lt;-" for back is left in the static Selection
    /// field.
    /// </summary>
    public class GenericMenu : ExtendedMenuBaseClass
    {
        public static string Selection = "";
        static int DefaultVisibleItem = 1;

        public GenericMenu(string[] aMenuItems, string aDefaultSelection)
        {
            // A default missing from the list gives IndexOf -1, which Math.Max turns into item 1.
            CurrentSelectedItem = Math.Max(1, Array.IndexOf(aMenuItems, aDefaultSelection) + 1);
            // Page and visible row assume 8 rows per page; e.g. item 10 gives page 1, row 2, and
            // item 8 page 0, row 8.
            CurrentPage = (CurrentSelectedItem - 1) / 8; // 8 is hard coded since Medium and Large fonts don't work with this
            CurrentSelectedVisibleItem = ((CurrentSelectedItem - 1) % 8) + 1;
            hasSetVisibleItems = false;
            allItems = aMenuItems;
        }

        public override void OnLeft(string aCurrentMenuItemText)
        {
            DefaultVisibleItem = (int)CurrentSelectedVisibleItem;
            Selection = "<-";
            return;
        }

        public override void OnRight(string aCurrentMenuItemText)
        {
            CurrentSelectedItem = MenuController.CurrentMenuItem;
            DefaultVisibleItem = CurrentSelectedItem;
            Selection = aCurrentMenuItemText;
            return;
        }
    }
}
