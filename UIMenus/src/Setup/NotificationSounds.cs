/*
 * Chooser among three rows, Disabled, Beeper and Speaker, backed by the single boolean
 * Device.NotificationSoundsEnabled. The constructor highlights row 2 when sounds are enabled and
 * row 1 otherwise. Right stores true for any row above 1, writes and saves
 * "Device.Notifications.SoundsEnabled", then returns to the Setup Menu. Beeper and Speaker store
 * the same value, so reopening with sounds enabled highlights Beeper.
 */
using System;
using Core.Hardware;
using Core.Text.Menus.Setup.BacklightIntensity;
using Core.Text.Menus.Setup.NotificationSounds;
using Core.UI;
using Core.Utils;

namespace UI.Menus.Setup
{
    class NotificationSounds : IMenu
    {
        #region Variable declarations
        /// <summary>
        /// Overwritten by each constructor from the flag, so the value set on Right lasts only
        /// until the menu is built again.
        /// </summary>
        private static int CurrentSelectedItem = 1;

        private string[] mMenuItems;
        #endregion

        #region Constructor and Destructor
        public NotificationSounds()
        {
            // For example, enabled gives row 2 (Beeper) and disabled gives row 1.
            CurrentSelectedItem = Core.Hardware.Device.NotificationSoundsEnabled ? 2 : 1;
            Core.Text.Menus.Setup.NotificationSounds.AbstractBaseClass language = null;
            if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.ENGLISH) { language = new Core.Text.Menus.Setup.NotificationSounds.English(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) { language = new Core.Text.Menus.Setup.NotificationSounds.Portuguese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.CHINESE) { language = new Core.Text.Menus.Setup.NotificationSounds.Chinese(); }
            else if (Core.Utils.OldSettings.Language == Core.Text.Phrases.Language.SPANISH) { language = new Core.Text.Menus.Setup.NotificationSounds.Spanish(); }

            this.mMenuItems = new string[]
            {
                language.DISABLED,
                language.BEEPER,
                language.SPEAKER
            };

            // The names are already copied into mMenuItems.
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
                MenuController.Setup(new Menu());
                MenuController.Draw();
            }
            else if (aKeyCode == KeyPad.KeyCode.Right)
            {
                Core.Screens.GenericMessage.DrawCentered(Core.Text.Phrases.Common.SAVING);
                Core.Hardware.Beeper.SoundCode(Core.Hardware.Beeper.SOUND_SAVING);

                // Rows 2 and 3 both give true, and row 1 gives false.
                Core.Hardware.Device.NotificationSoundsEnabled = MenuController.CurrentMenuItem > 1;

                Core.Utils.Settings.Write("Device.Notifications.SoundsEnabled", Core.Hardware.Device.NotificationSoundsEnabled);
                Core.Utils.Settings.Save();

                CurrentSelectedItem = MenuController.CurrentMenuItem;
                MenuController.Setup(new Menu());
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
