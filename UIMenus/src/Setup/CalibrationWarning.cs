/*
 * Warning screen that acts as a menu with one placeholder row. Left goes back to the Setup Menu,
 * Right continues into the Advanced menu, and other keys are ignored.
 */
using System;
using Core.Hardware;
using Core.UI;

namespace UI.Menus.Setup
{
    class CalibrationWarning : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// One blank row, so that the row 1 returned by DefaultItem exists.
        /// </summary>
        private string[] mMenuItems = new string[] { " " }; //A dummy..
        #endregion

        #region Methods
        public int DefaultItem()
        {
            return 1;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                MenuController.Setup(new UI.Menus.Setup.Advanced.Menu());
                MenuController.Draw();
            }
        }
        #endregion
    }
}
