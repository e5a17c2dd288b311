/*
 * Holds the factory-reset completion text and a three-line confirmation question, filled by a
 * language subclass.
 */
namespace Core.Text.Menus.Setup.Advanced.FactoryReset 
{ 
	public abstract class AbstractBaseClass 
	{
		public string FACTORY_RESET_COMPLETE;
		public string CONFIRM_FACTORY_RESET_LINE_1;
		public string CONFIRM_FACTORY_RESET_LINE_2;
		public string CONFIRM_FACTORY_RESET_LINE_3;
	} 
}
