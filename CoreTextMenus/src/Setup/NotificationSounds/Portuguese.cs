/*
 * Sets the three notification sound choice labels: disabled, beeper and speaker.
 */
namespace Core.Text.Menus.Setup.NotificationSounds
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            DISABLED = "Disabled";
            BEEPER = "Beeper";
            SPEAKER = "Speaker";
        }
    }
}
