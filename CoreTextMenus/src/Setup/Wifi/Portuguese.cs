/*
 * Assigns the Wifi menu text fields inherited from AbstractBaseClass in the constructor. Apart
 * from ENABLED and DISABLED, every string matches the Chinese class word for word.
 */
namespace Core.Text.Menus.Setup.Wifi 
{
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
			// LINE1 and LINE2 together form a single sentence, split over two strings.
			UPLOAD_SUCCESS_LINE1 = "View uploaded records on FruitMaps.com by adding this";
			UPLOAD_SUCCESS_LINE2 = "instrument to your account's list of devices.";
			UPLOAD_ERR_TITLE = "Error executing upload routine.";
			UPLOAD_ERR_LINE1 = "Some records may not have been uploaded or";
			UPLOAD_ERR_LINE2 = "archived properly.";
		}
	}
}
