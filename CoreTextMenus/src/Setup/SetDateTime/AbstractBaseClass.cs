/*
 * Holds the date and time entry prompt, the invalid-input message and three instructions for
 * moving through the entry.
 */
namespace Core.Text.Menus.Setup.SetDateTime { 
	public abstract class AbstractBaseClass 
	{
		public string SET_DATE_TIME_PROMPT; 
		public string INVALID_DATE_TIME;
		public string SCROLL_UP_AND_DOWN_TO_CHANGE_VALUES; 
		public string SCROLL_RIGHT_PAST_THE_DATE_ENTERED_TO_CONTINUE; 
		public string SCROLL_LEFT_PAST_THE_DATE_ENTERED_TO_ABORT; 
	} 
}
