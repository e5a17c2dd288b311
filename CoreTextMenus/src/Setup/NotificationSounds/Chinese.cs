/*
 * Sets the three notification sound choices: disabled, beeper and speaker.
 */
namespace Core.Text.Menus.Setup.NotificationSounds
{
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            DISABLED = "残疾人";
            BEEPER = "宁静的";
            SPEAKER = "高声";
        }
    }
}
