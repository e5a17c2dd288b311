/*
 * Reset warning title and two message lines for power-saving changes.
 */
namespace Core.Text.Menus.Setup.Advanced.PowerSavings { 
	public abstract class AbstractBaseClass 
	{
		public string RESET_WARNING_TITLE;
		public string RESET_WARNING_LINE_1;
		public string RESET_WARNING_LINE_2;
	} 
}
