namespace Core.Text.Menus.Setup.Advanced.FactoryReset { 
	/// <summary>
	/// Spanish factory-reset text.
	/// </summary>
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	FACTORY_RESET_COMPLETE = "Restablecer completo!";
			// The line ends in a newline, and the sentence continues in LINE_2.
			CONFIRM_FACTORY_RESET_LINE_1 = "¿Le gustaría realizar un\n";
   			CONFIRM_FACTORY_RESET_LINE_2 = "restablecimiento de fábrica?";
   			CONFIRM_FACTORY_RESET_LINE_3 = "";
		}
	} 
}
