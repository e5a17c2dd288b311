/*
 * Sets the restart-required notice as a title plus one sentence split across LINE_1 and LINE_2.
 */
namespace Core.Text.Menus.Setup.Advanced.PowerSavings
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            RESET_WARNING_TITLE = "Reset required to apply change.";
            RESET_WARNING_LINE_1 = "This setting will not take effect until the device has been";
            RESET_WARNING_LINE_2 = "restarted.";
        }
    }
}
