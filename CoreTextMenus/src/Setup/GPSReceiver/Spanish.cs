/*
 * Spanish GPS texts.
 */
namespace Core.Text.Menus.Setup.GPSReceiver { 
	public class Spanish : AbstractBaseClass 
	{
		public Spanish() 
		{	ENABLED = "Habilitado";
			DISABLED = "Deshabilitado";	
			GPS_STATE_ENABLED = "Estado de GPS (habilitado)";
			GPS_STATE_DISABLED = "Estado de GPS (Deshabilitado)";	
			GPS_STATE = "Estado de GPS";
			VIEW_STATUS = "Características de GPS";
			TURNING_ON_GPS = "Activación de GPS...";
			TURNING_OFF_GPS = "Desactivación del GPS...";
			// The status labels end in a colon and a space, so a value written right after one
			// reads as, for example, "Latitud: " followed by the number.
			LATITUDE = "Latitud: ";
			LONGITUDE = "Longitud: ";
			SATELLITES_IN_VIEW = "Satélites en vista: ";
			ACCURACY = "Exactitud: ";
			FIX_AQUIRED = "Adquisición de señal: ";
			UPDATED = "Actualizado: ";
			CURRENT = "Fecha Actual: ";
		}
	} 
}
