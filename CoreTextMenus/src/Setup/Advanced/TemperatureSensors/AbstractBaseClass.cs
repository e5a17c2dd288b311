/*
 * Holds the temperature-sensor menu texts: separate enabled and disabled labels for one item, a
 * calibration title with a three-line explanation, and an entry prompt.
 */
namespace Core.Text.Menus.Setup.Advanced.TemperatureSensors 
{ 
	public abstract class AbstractBaseClass 
	{
		public string TEMPERATURE_SENSOR_ENABLED;
		public string TEMPERATURE_SENSOR_DISABLED;
		public string CALIBRATE_TEMPERATURE_SENSOR;
		public string TEMP_SENSOR_CALIBRATION;
		public string TEMP_SENSOR_CALIBRATION_LINE_1;
		public string TEMP_SENSOR_CALIBRATION_LINE_2;
		public string TEMP_SENSOR_CALIBRATION_LINE_3;
		public string TEMP_SENSOR_CALIBRATION_WARNING;
	} 
}
