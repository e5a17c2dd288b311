/*
 * Spanish notification labels; BEEPER shows Bajo and SPEAKER shows Alto.
 */
namespace Core.Text.Menus.Setup.NotificationSounds { 
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	DISABLED = "Dishabilitado";
			BEEPER = "Bajo";
			SPEAKER = "Alto";
		}
	} 
}
