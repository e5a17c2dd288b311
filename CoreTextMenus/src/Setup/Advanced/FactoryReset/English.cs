/*
 * Sets the completion notice and a confirmation question spanning three fields, which also says
 * the instrument turns off once the reset completes.
 */
namespace Core.Text.Menus.Setup.Advanced.FactoryReset
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            FACTORY_RESET_COMPLETE = "Factory Reset Complete!";
            CONFIRM_FACTORY_RESET_LINE_1 = "Would you like to perform a factory";
            CONFIRM_FACTORY_RESET_LINE_2 = "reset? This instrument will turn off";
            CONFIRM_FACTORY_RESET_LINE_3 = "when the factory reset is complete.";
        }
    }
}
