/*
 * Sets the three notification sound choice labels: Disabled, Beeper and Speaker.
 */
namespace Core.Text.Menus.Setup.NotificationSounds
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            DISABLED = "Disabled";
            BEEPER = "Beeper";
            SPEAKER = "Speaker";
        }
    }
}
