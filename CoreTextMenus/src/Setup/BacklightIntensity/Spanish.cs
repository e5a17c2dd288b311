/*
 * Spanish backlight labels, assigned once in the constructor.
 */
namespace Core.Text.Menus.Setup.BacklightIntensity { 
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	DISABLED = "Dishabilitado";
			LOW = "Bajo";
			MEDIUM = "Medio";
			HIGH = "Alto";
		}
	} 
}
