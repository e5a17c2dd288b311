/*
 * Sets the four backlight level labels, from Desabilitado through Baixa, Médio and Alta.
 */
namespace Core.Text.Menus.Setup.BacklightIntensity
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            DISABLED = "Desabilitado";
            LOW = "Baixa";
            MEDIUM = "Médio";
            HIGH = "Alta";
        }
    }
}
