/*
 * Sets the completion notice and a two-part confirmation question. LINE_1 ends in its own \n, and
 * LINE_3 is an empty string.
 */
namespace Core.Text.Menus.Setup.Advanced.FactoryReset
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            FACTORY_RESET_COMPLETE = "Redefinição completa!";
            CONFIRM_FACTORY_RESET_LINE_1 = "Gostaria de fazer uma\n";
            CONFIRM_FACTORY_RESET_LINE_2 = "redefinição de fábrica?";
            CONFIRM_FACTORY_RESET_LINE_3 = "";
        }
    }
}
