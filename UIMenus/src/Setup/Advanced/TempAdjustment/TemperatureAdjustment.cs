/*
 * Two-row Enabled/Disabled chooser for the temperature sensor. DefaultItem highlights the current
 * state from Battery.TemperatureSensorEnabled, with 1 for enabled and 2 for disabled. Right sets
 * the flag from the chosen row, writes and saves it, then returns to the temperature Menu, whose
 * rows follow the new flag. Left returns without changing anything.
 */
using System;
using Core.Hardware;
using Core.Screens;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup.Advanced.TempAdjustment
{
    using static Core.Text.Phrases;
    class TemperatureAdjustment : IMenu
    {
        #region Variable declarations
        private string[] mMenuItems = new string[] { Common.ENABLED, Common.DISABLED };
        #endregion

        #region Methods
        public int DefaultItem()
        {
            if (Core.Hardware.Battery.TemperatureSensorEnabled)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                MenuController.Setup(new UI.Menus.Setup.Advanced.TempAdjustment.Menu());
                // The parent menu rebuilds its list from the flag on each MenuItems call, and this
                // call does so before Draw.
                MenuController.CurrentMenu.MenuItems();
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                GenericMessage.DrawCentered(Common.SAVING);
                Beeper.SoundCode(Beeper.SOUND_SAVING);

                // Row 1 (Enabled) gives true and row 2 gives false. The in-memory flag is set
                // first, so the Menu built below shows the new state.
                Battery.TemperatureSensorEnabled = (MenuController.CurrentMenuItem == 1);
                Core.Utils.Settings.Write("Device.TemperatureSensor0.Enabled", Battery.TemperatureSensorEnabled);
                Core.Utils.Settings.Save();
                
                MenuController.Setup(new UI.Menus.Setup.Advanced.TempAdjustment.Menu());
                MenuController.Draw();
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
        #endregion
    }
}
