/*
 * Labels for the four backlight choices, from off through high.
 */
namespace Core.Text.Menus.Setup.BacklightIntensity { 
	public abstract class AbstractBaseClass 
	{
		public string DISABLED;
		public string LOW;
		public string MEDIUM;
		public string HIGH;
	} 
}
