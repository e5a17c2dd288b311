namespace Core.Text.Menus.Setup.Advanced.PowerSavings { 
	/// <summary>
	/// Spanish text for the restart notice after a power-savings change.
	/// </summary>
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	RESET_WARNING_TITLE = "Restablecer para aplicar.";
	       	RESET_WARNING_LINE_1 = "El ajuste surte efecto después de reiniciar";
	      	RESET_WARNING_LINE_2 = "el dispositivo.";
		}
	} 
}
