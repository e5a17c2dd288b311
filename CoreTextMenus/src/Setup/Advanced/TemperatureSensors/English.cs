/*
 * Sets the temperature sensor labels for the enabled and disabled states and calibration. It also
 * sets a notice split across three fields and a two-line entry prompt.
 */
namespace Core.Text.Menus.Setup.Advanced.TemperatureSensors
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            TEMPERATURE_SENSOR_ENABLED = "Temperature Sensor (Enabled)";
            TEMPERATURE_SENSOR_DISABLED = "Temperature Sensor (Disabled)";
            CALIBRATE_TEMPERATURE_SENSOR = "Calibrate Temperature Sensor";

            TEMP_SENSOR_CALIBRATION = "Temp Sensor Calibration";
            TEMP_SENSOR_CALIBRATION_LINE_1 = "The next time this device is powered on the temperature";
            TEMP_SENSOR_CALIBRATION_LINE_2 = "sensors will be calibrated based on the value entered";
            TEMP_SENSOR_CALIBRATION_LINE_3 = "and the device temperature.";
            // The \n splits this entry prompt into two lines. The notice above reads as one
            // sentence from LINE_1 through LINE_3.
            TEMP_SENSOR_CALIBRATION_WARNING = "Enter the temperature the device\nwill be at when it powers on next.";
        }
    }
}
