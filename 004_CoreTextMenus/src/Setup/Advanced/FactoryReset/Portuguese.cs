namespace Core.Text.Menus.Setup.Advanced.FactoryReset
{
    /// <summary>
    /// Portuguese factory reset text. The first line carries its own \n, and the third line is
    /// empty.
    /// </summary>
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            FACTORY_RESET_COMPLETE = "Restablecer completo!";
            CONFIRM_FACTORY_RESET_LINE_1 = "¿Le gustaría realizar un\n";
            CONFIRM_FACTORY_RESET_LINE_2 = "restablecimiento de fábrica?";
            CONFIRM_FACTORY_RESET_LINE_3 = "";
        }
    }
}
