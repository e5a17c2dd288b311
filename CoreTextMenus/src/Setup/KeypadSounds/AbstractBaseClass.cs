/*
 * Labels for four keypad sound levels, off through loud.
 */
namespace Core.Text.Menus.Setup.KeypadSounds { 
	public abstract class AbstractBaseClass 
	{
		public string DISABLED;
		public string QUIET;
		public string DEFAULT;
		public string LOUD;
	} 
}
