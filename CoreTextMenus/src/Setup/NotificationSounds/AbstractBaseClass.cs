/*
 * Labels for three notification sound choices: off, beeper, speaker.
 */
namespace Core.Text.Menus.Setup.NotificationSounds { 
	public abstract class AbstractBaseClass 
	{
		public string DISABLED;
		public string BEEPER;
		public string SPEAKER;
	} 
}
