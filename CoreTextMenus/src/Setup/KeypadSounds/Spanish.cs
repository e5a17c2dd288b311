/*
 * Spanish keypad sound labels, reusing the backlight level words.
 */
namespace Core.Text.Menus.Setup.KeypadSounds { 
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	DISABLED = "Dishabilitado";
			QUIET = "Bajo";
			DEFAULT = "Medio";
			LOUD = "Alto";
		}
	} 
}
