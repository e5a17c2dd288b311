/*
 * Sets the four backlight level labels: Disabled, then Low, Medium and High.
 */
namespace Core.Text.Menus.Setup.BacklightIntensity
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            DISABLED = "Disabled";
            LOW = "Low";
            MEDIUM = "Medium";
            HIGH = "High";
        }
    }
}
