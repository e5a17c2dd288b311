/*
 * Sets the restart-required notice as a title plus one sentence that continues from LINE_1 into
 * LINE_2.
 */
namespace Core.Text.Menus.Setup.Advanced.PowerSavings
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            RESET_WARNING_TITLE = "Reset required to apply change.";
            RESET_WARNING_LINE_1 = "This setting will not take effect until the device has been";
            RESET_WARNING_LINE_2 = "restarted.";
        }
    }
}
