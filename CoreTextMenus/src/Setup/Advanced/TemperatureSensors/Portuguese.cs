/*
 * Sets the temperature correction labels for the enabled and disabled states and calibration. It
 * also sets a notice split across three fields and a two-line entry prompt.
 */
namespace Core.Text.Menus.Setup.Advanced.TemperatureSensors
{
    public class Portuguese : AbstractBaseClass
    {
        public Portuguese()
            : base()
        {
            TEMPERATURE_SENSOR_ENABLED = "Temperature Correction (Enabled)";
            TEMPERATURE_SENSOR_DISABLED = "Temperature Correction (Disabled)";
            CALIBRATE_TEMPERATURE_SENSOR = "Calibrate Temperature";

            TEMP_SENSOR_CALIBRATION = "Temp Sensor Calibration";
            TEMP_SENSOR_CALIBRATION_LINE_1 = "The next time this device is powered on the temperature";
            TEMP_SENSOR_CALIBRATION_LINE_2 = "sensors we be calibrate based on the value entered and";
            TEMP_SENSOR_CALIBRATION_LINE_3 = "the device temperature.";
            // The prompt names celsius as the unit of the value entered and splits into two lines
            // at the \n.
            TEMP_SENSOR_CALIBRATION_WARNING = "Enter the temperature (celsius) the device\nwill be at when it powers on next.";
        }
    }
}
