namespace Core.Text.Menus.Setup.Wifi 
{
	/// <summary>
	/// Class named Chinese inside the Wifi namespace. Only ENABLED and DISABLED are in Chinese; the
	/// rest is English.
	/// </summary>
	public class Chinese : AbstractBaseClass
	{
		public Chinese() 
		{	ENABLED = "启用";
			DISABLED = "残疾人";
			INITIALIZING_WIFI = "Initializing Wifi...";
			DEINITIALIZING_WIFI = "Deinitializing Wifi...";
			CONNECTING_TO = "Connecting to";
			NETWORK_CONNECTED = "Network Connected!";
			INVALID_PASSPHRASE = "Invalid passphrase!";
			ENTER_KEY = "Enter Network Security Key";		
			NO_NETWORKS_FOUND = "No networks found!";
			NETWORKS = "Networks";
			WIFI_STATE = "Wifi State";		
			CONNECT_ERR_LINE_1 = "Error connecting to";
			CONNECT_ERR_LINE_2 = "A different network can be selected\n";
			// The doubled backslash shows a single backslash between the menu names.
			CONNECT_ERR_LINE_3 = "in Setup Instrument\\WiFi menu.";
			CONNECTING = "Connecting...";
			SEARCHING_FOR = "Searching for";
			COLLECTING_MEASUREMENTS_TO_UPLOAD = "Collecting measurements to upload...";
			NO_RECORDS_FOUND = "No records found!";
			NO_RECORDS_ERR_LINE1 = "There are no new measurement records on";
			NO_RECORDS_ERR_LINE2 = "this device to upload.";
			UPLOAD_SUCCESS_LINE1 = "View uploaded records on FruitMaps.com by adding this";
			UPLOAD_SUCCESS_LINE2 = "instrument to your account's list of devices.";
			UPLOAD_ERR_TITLE = "Error executing upload routine.";
			UPLOAD_ERR_LINE1 = "Some records may not have been uploaded or";
			UPLOAD_ERR_LINE2 = "archived properly.";
		}
	}
	
	/// <summary>
	/// English Wi-Fi text. The two upload-error lines point to the GPS location being outside the
	/// defined plots.
	/// </summary>
	public class English : AbstractBaseClass
	{
		public English() 
		{ ENABLED = "Enabled";
			DISABLED = "Disabled";
			INITIALIZING_WIFI = "Initializing Wifi...";
			DEINITIALIZING_WIFI = "Deinitializing Wifi...";
			CONNECTING_TO = "Connecting to";
			NETWORK_CONNECTED = "Network Connected!";
			INVALID_PASSPHRASE = "Invalid passphrase!";
			ENTER_KEY = "Enter Network Security Key";		
			NO_NETWORKS_FOUND = "No networks found!";
			NETWORKS = "Networks";
			WIFI_STATE = "Wifi State";		
			CONNECT_ERR_LINE_1 = "Error connecting to";
			CONNECT_ERR_LINE_2 = "A different network can be selected\n";
			CONNECT_ERR_LINE_3 = "in Setup Instrument\\WiFi menu.";
			CONNECTING = "Connecting...";
			SEARCHING_FOR = "Searching for";
			COLLECTING_MEASUREMENTS_TO_UPLOAD = "Collecting measurements to upload...";
			NO_RECORDS_FOUND = "No records found!";
			NO_RECORDS_ERR_LINE1 = "There are no new measurement records on";
			NO_RECORDS_ERR_LINE2 = "this device to upload.";
			UPLOAD_SUCCESS_LINE1 = "View uploaded records on FruitMaps.com by adding this";
			UPLOAD_SUCCESS_LINE2 = "instrument to your account's list of devices.";
			UPLOAD_ERR_TITLE = "Error executing upload routine.";
			UPLOAD_ERR_LINE1 = "Some records were not uploaded.  The GPS location";
			UPLOAD_ERR_LINE2 = "may be outside the plots defined on Fruitmaps.";
		}
	}
	
	/// <summary>
	/// Class named Portuguese whose text here is all in English.
	/// </summary>
	public class Portuguese : AbstractBaseClass
	{
		public Portuguese() 
		{ ENABLED = "Enabled";
			DISABLED = "Disabled";
			INITIALIZING_WIFI = "Initializing Wifi...";
			DEINITIALIZING_WIFI = "Deinitializing Wifi...";
			CONNECTING_TO = "Connecting to";
			NETWORK_CONNECTED = "Network Connected!";
			INVALID_PASSPHRASE = "Invalid passphrase!";
			ENTER_KEY = "Enter Network Security Key";		
			NO_NETWORKS_FOUND = "No networks found!";
			NETWORKS = "Networks";
			WIFI_STATE = "Wifi State";		
			CONNECT_ERR_LINE_1 = "Error connecting to";
			CONNECT_ERR_LINE_2 = "A different network can be selected\n";
			CONNECT_ERR_LINE_3 = "in Setup Instrument\\WiFi menu.";
			CONNECTING = "Connecting...";
			SEARCHING_FOR = "Searching for";
			COLLECTING_MEASUREMENTS_TO_UPLOAD = "Collecting measurements to upload...";
			NO_RECORDS_FOUND = "No records found!";
			NO_RECORDS_ERR_LINE1 = "There are no new measurement records on";
			NO_RECORDS_ERR_LINE2 = "this device to upload.";
			UPLOAD_SUCCESS_LINE1 = "View uploaded records on FruitMaps.com by adding this";
			UPLOAD_SUCCESS_LINE2 = "instrument to your account's list of devices.";
			UPLOAD_ERR_TITLE = "Error executing upload routine.";
			UPLOAD_ERR_LINE1 = "Some records may not have been uploaded or";
			UPLOAD_ERR_LINE2 = "archived properly.";
		}
	}
	/// <summary>
	/// Spanish Wi-Fi text.
	/// </summary>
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
			CONNECT_ERR_LINE_2 = "Puede seleccionar una red diferente en\n";
			// The doubled backslash shows a single backslash between the menu names.
			CONNECT_ERR_LINE_3 = "el menú de Configuración del Equipo\\Redes";
			CONNECTING = "Conectando...";
			SEARCHING_FOR = "Buscando la red";
			COLLECTING_MEASUREMENTS_TO_UPLOAD = "Colectando mediciones para cargar...";
			NO_RECORDS_FOUND = "No se encontraron medidas!";
			NO_RECORDS_ERR_LINE1 = "No hay nuevas mediciones en este";
			NO_RECORDS_ERR_LINE2 = "dispositivo para cargar.";
			UPLOAD_SUCCESS_LINE1 = "Accede cuenta FruitMaps.com para mirar las medidas";
			UPLOAD_SUCCESS_LINE2 = "y registrar el equipo en la lista de dispositivos.";
			UPLOAD_ERR_TITLE = "Error al ejecutar la rutina de carga.";
			UPLOAD_ERR_LINE1 = "Es posible que algunos registros no se hayan";
			UPLOAD_ERR_LINE2 = "cargado o archivado correctamente.";
		}
	}
}
