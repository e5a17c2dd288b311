using Core.Screens;

namespace UI.Menus.Setup.Advanced
{
    /// <summary>
    /// The question the SetFactoryDefaults screen answers.
    /// </summary>
    static class ConfirmSetFactoryDefaults
    {
        public static void Draw()
        {
            GenericMessage.DrawMultiline(ConfirmReset.Text().SET_FACTORY_DEFAULTS, Core.Text.Phrases.Common.PRESS_RIGHT_TO_CONFIRM, new string[] { }, false);
        }
    }
}
