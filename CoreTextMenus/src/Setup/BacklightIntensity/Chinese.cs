/*
 * Fills the four backlight level fields inherited from AbstractBaseClass with Chinese text when an
 * instance is constructed.
 */
namespace Core.Text.Menus.Setup.BacklightIntensity
{
    /// <summary>
    /// Chinese backlight level names.
    /// </summary>
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            DISABLED = "残疾人";
            LOW = "宁静的";
            MEDIUM = "中";
            HIGH = "高";
        }
    }
}
