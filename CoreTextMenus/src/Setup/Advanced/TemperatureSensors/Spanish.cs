/*
 * Spanish texts for the temperature-sensor menu.
 */
namespace Core.Text.Menus.Setup.Advanced.TemperatureSensors 
{ 	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	TEMPERATURE_SENSOR_ENABLED = "Corrección de temperatura (activada)";
			TEMPERATURE_SENSOR_DISABLED = "Corrección de temperatura (desactivada)";
			CALIBRATE_TEMPERATURE_SENSOR = "Calibrar temperatura";
			TEMP_SENSOR_CALIBRATION = "Calibración del sensor Temp";
			TEMP_SENSOR_CALIBRATION_LINE_1 = "La próxima vez que este dispositivo se encienda en los";
			TEMP_SENSOR_CALIBRATION_LINE_2 = "sensores de temperatura se calibrará en función del";
			TEMP_SENSOR_CALIBRATION_LINE_3 = "valor introducido y la temperatura del dispositivo.";
			TEMP_SENSOR_CALIBRATION_WARNING = "Introduzca la temperatura en la\nque se enciende el dispositivo.";
		}
	} 
}
