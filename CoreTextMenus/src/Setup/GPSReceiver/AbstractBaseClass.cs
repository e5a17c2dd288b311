/*
 * Holds the GPS menu texts: on and off labels, state labels with the state built in, progress
 * messages while switching, and labels for the status readout.
 */
namespace Core.Text.Menus.Setup.GPSReceiver { 
	public abstract class AbstractBaseClass 
	{
		public string ENABLED;
		public string DISABLED;
		public string GPS_STATE_ENABLED;
		public string GPS_STATE_DISABLED;
		public string GPS_STATE;
		public string VIEW_STATUS;
		public string TURNING_ON_GPS;
		public string TURNING_OFF_GPS;
		public string LATITUDE;
		public string LONGITUDE;
		public string SATELLITES_IN_VIEW;
		public string ACCURACY;
		public string FIX_AQUIRED;
		public string UPDATED;
		public string CURRENT;
	} 
}
