/*
 * Shows an Enabled/Disabled choice through the shared MenuController. The highlighted default
 * follows the initial value. Up and Down scroll, and Right passes true for item 1 and false
 * otherwise to the stored delegate. Left sets up and draws the back menu.
 */
using System;
using Core.Hardware;
using Core.Screens;
using Core.Utils;

namespace Core.UI
{
    public class GenericEnableDisableMenu : Core.UI.IMenu
    {
        public class GenericEnableDisableMenuValueHandler
        {
            public delegate bool ValueChanged(bool value);
            public Core.UI.IMenu BackMenu = null;

            public bool value = false;
            public Delegate HandleValueChange = null;

            public GenericEnableDisableMenuValueHandler(Delegate aHandler)
            {
                HandleValueChange = aHandler;
            }
            public bool Update(bool value)
            {
                // The delegate's method is invoked with the bool as its single argument; its
                // result is unboxed, so it must take one bool and return bool.
                return (bool)this.HandleValueChange.Method.Invoke(HandleValueChange, new object[] { value });
            }
        }

        GenericEnableDisableMenuValueHandler valueHandler = null;
        string[] mMenuItems = new string[]{
            Text.Phrases.Common.ENABLED,
            Text.Phrases.Common.DISABLED
        };

        public GenericEnableDisableMenu(Delegate aValueChanged, bool aInitialValue, Core.UI.IMenu aBackMenu)
        {
            valueHandler = new GenericEnableDisableMenuValueHandler(aValueChanged);
            valueHandler.value = aInitialValue;
            valueHandler.BackMenu = aBackMenu;
        }

        public int DefaultItem()
        {

            // Item numbers are 1-based to match MenuController.CurrentMenuItem: false selects item
            // 2 (Disabled), true item 1 (Enabled).
            if (valueHandler.value == false)
            {
                return (int)2;
            }
            return (int)1;
        }

        public string[] MenuItems()
        {
            return this.mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(valueHandler.BackMenu);
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                valueHandler.Update(MenuController.CurrentMenuItem == 1 ? true : false);
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
            }
        }
    }
}
