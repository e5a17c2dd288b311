/*
 * Backlight intensity chooser with a live preview across four levels, where 1-based row r maps to
 * level r-1. Up and Down set Backlight.Intensity to the highlighted row and switch the backlight
 * on, so each level is seen before it is kept. Right stores the level currently applied and saves.
 * Left writes back the level read at construction and reapplies it. Both keys then return to the
 * Setup Menu.
 */
using System;
using Core.Hardware;
using Core.Text.Menus.Setup.BacklightIntensity;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup
{
    class BacklightIntensity : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// Overwritten by every constructor from the stored level, so DefaultItem highlights the
        /// saved intensity.
        /// </summary>
        private static int CurrentSelectedItem = 1;

        /// <summary>
        /// Level stored when the menu opened, read with bounds 0 to 3. Left uses it to undo the
        /// preview.
        /// </summary>
        private byte oldIntensity;

        private string[] mMenuItems;
        #endregion

        #region Constructor and Destructor
        public BacklightIntensity()
        {
            // For example, a stored 2 gives oldIntensity 2 and highlights row 3 (Medium).
            this.oldIntensity = (byte)(Core.Utils.Settings.Read("Device.Backlight.Intensity", 0, 0, 3));

            CurrentSelectedItem = this.oldIntensity + 1;
            // Local only, since the names are copied into mMenuItems. It is null for a language
            // outside the four checked.
            AbstractBaseClass language = null;
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.BacklightIntensity.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.BacklightIntensity.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.BacklightIntensity.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.BacklightIntensity.Spanish(); }

            this.mMenuItems = new string[]
            {
                language.DISABLED,
                language.LOW,
                language.MEDIUM,
                language.HIGH
            };

            language = null;
        }
        #endregion

        #region Methods
        public int DefaultItem()
        {
            return CurrentSelectedItem;
        }

        public string[] MenuItems()
        {
            return mMenuItems;
        }

        public void OnKeyDown(int aKeyCode, DateTime aTimestamp)
        {
            if (aKeyCode == KeyPad.KeyCode.Left)
            {
                // Restores the level from before the preview, stored and shown.
                Core.Utils.Settings.Write("Device.Backlight.Intensity", this.oldIntensity);
                Core.Hardware.Backlight.Intensity = (Core.Hardware.Backlight.IntensityLevel)this.oldIntensity;

                Core.Hardware.Backlight.On();

                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Core.Screens.GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);
                Core.Hardware.Beeper.SoundCode(Core.Hardware.Beeper.SOUND_SAVING);

                // Stores the applied hardware level, which Up and Down keep equal to the
                // highlighted row.
                Core.Utils.Settings.Write("Device.Backlight.Intensity", (byte)Core.Hardware.Backlight.Intensity);
                Core.Utils.Settings.Save();

                Core.Hardware.Backlight.On();

                // This value is replaced by the constructor's stored level the next time the menu
                // opens.
                CurrentSelectedItem = MenuController.CurrentMenuItem;
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Up)
            {
                MenuController.ScrollUp();
                // For example, moving to row 4 sets level 3 (High) and lights it at once.
                Core.Hardware.Backlight.Intensity = (Core.Hardware.Backlight.IntensityLevel)(MenuController.CurrentMenuItem - 1);
                Core.Hardware.Backlight.On();
            }
            else if (aKeyCode == KeyPad.KeyCode.Down)
            {
                MenuController.ScrollDown();
                Core.Hardware.Backlight.Intensity = (Core.Hardware.Backlight.IntensityLevel)(MenuController.CurrentMenuItem - 1);
                Core.Hardware.Backlight.On();
            }
        }
        #endregion
    }
}
