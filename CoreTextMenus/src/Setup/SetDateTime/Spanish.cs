/*
 * Spanish date and time texts; the prompt ends in a newline.
 */
namespace Core.Text.Menus.Setup.SetDateTime { 
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	SET_DATE_TIME_PROMPT = "Introduzca la fecha y hora\n";
			// The error message spells out the expected order, month/day/year hour:minute, after a
			// line break.
			INVALID_DATE_TIME = "Fecha y hora invalida. Use el \nformato: mes/dia/año hora:minuto";
			SCROLL_UP_AND_DOWN_TO_CHANGE_VALUES = "Utilice las flechas arriba o abajo cambiar el valor.";
			SCROLL_RIGHT_PAST_THE_DATE_ENTERED_TO_CONTINUE = "Presione la flecha derecha para guardar cambios.";
			SCROLL_LEFT_PAST_THE_DATE_ENTERED_TO_ABORT = "Presione la flecha izquierda para abortar cambios.";
		}
	} 
}
