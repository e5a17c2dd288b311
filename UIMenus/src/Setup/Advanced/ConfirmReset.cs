/*
 * Draws the confirmation asked before a reset, either for loading settings from the SD card or for
 * restoring factory settings. Both variants show the shared press-right-to-confirm hint. Text()
 * picks the Advanced menu's texts by the stored language, and ConfirmSetFactoryDefaults uses it
 * too.
 */
using Core.Screens;
using Core.Utils;
using MenuText = Core.Text.Menus.Setup.Advanced;
using ResetText = Core.Text.Menus.Setup.Advanced.FactoryReset;

namespace UI.Menus.Setup.Advanced
{
    /// <summary>
    /// The question the FactoryReset screen answers: restore the factory settings, or load the
    /// settings file from the SD card.
    /// </summary>
    static class ConfirmReset
    {
        public static void Draw(bool aUseSD)
        {
            // The SD variant shows only a title and the hint, with an empty body.
            if (aUseSD)
            {
                GenericMessage.DrawMultiline(Text().LOAD_SETTINGS_FROM_SD, Core.Text.Phrases.Common.PRESS_RIGHT_TO_CONFIRM, new string[] { }, false);
                return;
            }
            // Starts from English and is replaced only for the three languages tested below. Any
            // other language value keeps English.
            ResetText.AbstractBaseClass text = new ResetText.English();
            if (OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) text = new ResetText.Portuguese();
            else if (OldSettings.Language == Core.Text.Phrases.Language.CHINESE) text = new ResetText.Chinese();
            else if (OldSettings.Language == Core.Text.Phrases.Language.SPANISH) text = new ResetText.Spanish();
            // The title comes from the Advanced texts, the hint from the common phrases, and the
            // three body lines from the FactoryReset texts chosen above.
            GenericMessage.DrawMultiline(Text().FACTORY_RESET, Core.Text.Phrases.Common.PRESS_RIGHT_TO_CONFIRM,
                new string[] { text.CONFIRM_FACTORY_RESET_LINE_1, text.CONFIRM_FACTORY_RESET_LINE_2, text.CONFIRM_FACTORY_RESET_LINE_3 }, false);
        }

        /// <summary>
        /// The Advanced menu's texts in the current language.
        /// </summary>
        internal static MenuText.AbstractBaseClass Text()
        {
            // Each call builds a new text object. Any language not matched falls back to English.
            if (OldSettings.Language == Core.Text.Phrases.Language.PORTUGUESE) return new MenuText.Portuguese();
            if (OldSettings.Language == Core.Text.Phrases.Language.CHINESE) return new MenuText.Chinese();
            if (OldSettings.Language == Core.Text.Phrases.Language.SPANISH) return new MenuText.Spanish();
            return new MenuText.English();
        }
    }
}
