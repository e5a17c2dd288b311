/*
 * Assigns the Spanish labels for the advanced setup menu in the constructor; the object carries no
 * behaviour beyond these texts.
 */
namespace Core.Text.Menus.Setup.Advanced 
{ 	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	SPECTROMETER = "Espectrómetro";
			LAMP = "Lámpara";
			SHUTTER = "Obturador";
			AUTO_INTEGRATION_TIME = "Tiempo integración auto";
			TEMPERATURE_SENSORS = "Corrección de temperatura";
			REFERENCE_VOLTAGE = "Voltaje de referencia";
			POWER_SAVINGS = "Ahorro de energía";
			WATCHDOG = "Perro guardián";
			FACTORY_RESET = "Restablecimiento de fábrica";
			SET_SERIAL_NUMBER = "Establezca el número de serie";
			MENU_MODE = "Modo de menú";
			DIAGNOSTICS = "Diagnóstico";
			LOAD_SETTINGS_FROM_SD = "Cargue los ajustes de SD Card";
			SAVE_SETTINGS_TO_SD = "Save Settings to SD Card";
			SET_FACTORY_DEFAULTS = "Establecer valores de fábrica";

			// The three CONFIRM lines make one warning sentence broken across lines.
			CONFIRM_ADVANCED_SETUP_LINE_1 = "ADVERTENCIA: este menú de configuración";
			CONFIRM_ADVANCED_SETUP_LINE_2 = "avanzada está dirigido únicamente a";
			CONFIRM_ADVANCED_SETUP_LINE_3 = "usuarios autorizados.";

			// The \n splits this prompt into two screen lines within one field, unlike the CONFIRM
			// text, which uses one field per line.
			ENTER_REFERENCE_VOLTAGE = "Introduzca la tensión de referencia\ndel dispositivo medido a continuación.";		
		}
	} 
}
