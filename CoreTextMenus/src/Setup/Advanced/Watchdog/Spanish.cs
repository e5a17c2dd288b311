namespace Core.Text.Menus.Setup.Advanced.Watchdog { 
	/// <summary>
	/// Spanish text for the restart notice after a watchdog change.
	/// </summary>
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	RESET_WARNING_TITLE = "Restablecer para aplicar los cambios.";
		       	RESET_WARNING_LINE_1 = "Esta configuración no surte efecto hasta que el";
		      	RESET_WARNING_LINE_2 = "dispositivo se haya reiniciado.";

		}
	} 
}
