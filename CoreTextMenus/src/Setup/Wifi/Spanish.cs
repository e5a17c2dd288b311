/*
 * Fills the Spanish set of texts for the Wifi setup screens by assigning the string fields
 * inherited from AbstractBaseClass in the constructor. Connect errors, missing records and upload
 * results are each split over numbered LINE fields. A change to one part of such a message has to
 * be matched in its neighbours.
 */
namespace Core.Text.Menus.Setup.Wifi 
{
	public class Spanish : AbstractBaseClass
	{
		public Spanish() 
		{ ENABLED = "Habilitado";
			DISABLED = "Deshabilitado";
			INITIALIZING_WIFI = "Inicializando WiFi...";
			DEINITIALIZING_WIFI = "La desinicialización de WiFi...";
			CONNECTING_TO = "Conectando a";
			NETWORK_CONNECTED = "Conectado a la red!";
			INVALID_PASSPHRASE = "Contraseña no es válida!";
			ENTER_KEY = "Ingrese la clave de red";		
			NO_NETWORKS_FOUND = "No hay redes disponibles!";
			NETWORKS = "Redes";
			WIFI_STATE = "Estado de Wifi";		
			CONNECT_ERR_LINE_1 = "Error al conectarse a la";
			// The trailing \n stays part of the text. In the next field \\ gives a single
			// backslash between the two menu names.
			CONNECT_ERR_LINE_2 = "Puede seleccionar una red diferente en\n";
			CONNECT_ERR_LINE_3 = "el menú de Configuración del Equipo\\Redes";
			CONNECTING = "Conectando...";
			SEARCHING_FOR = "Buscando la red";
			COLLECTING_MEASUREMENTS_TO_UPLOAD = "Colectando mediciones para cargar...";
			NO_RECORDS_FOUND = "No se encontraron medidas!";
			// LINE1 and LINE2 together make one sentence.
			NO_RECORDS_ERR_LINE1 = "No hay nuevas mediciones en este";
			NO_RECORDS_ERR_LINE2 = "dispositivo para cargar.";
			// Both fields form one sentence; each half has to fit its own line.
			UPLOAD_SUCCESS_LINE1 = "Accede cuenta FruitMaps.com para mirar las medidas";
			UPLOAD_SUCCESS_LINE2 = "y registrar el equipo en la lista de dispositivos.";
			UPLOAD_ERR_TITLE = "Error al ejecutar la rutina de carga.";
			UPLOAD_ERR_LINE1 = "Es posible que algunos registros no se hayan";
			UPLOAD_ERR_LINE2 = "cargado o archivado correctamente.";
		}
	}
}
