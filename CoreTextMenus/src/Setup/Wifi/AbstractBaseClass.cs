/*
 * Holds the wireless-network menu texts: on and off labels, progress messages, passphrase and
 * network-list texts, a three-line connection error, and the outcomes of collecting and uploading
 * records.
 */
namespace Core.Text.Menus.Setup.Wifi 
{
	public abstract class AbstractBaseClass 
	{
		public string ENABLED;
		public string DISABLED;
		public string INITIALIZING_WIFI;
		public string DEINITIALIZING_WIFI;
		public string CONNECTING_TO;
		public string NETWORK_CONNECTED;
		public string INVALID_PASSPHRASE;
		public string ENTER_KEY;		
		public string NO_NETWORKS_FOUND;
		public string NETWORKS;
		public string WIFI_STATE;		
		/// <summary>
		/// CONNECT_ERR_LINE_1 to _3 form one message; NO_RECORDS_ERR_, UPLOAD_SUCCESS_ and
		/// UPLOAD_ERR_ are two-line pairs, the last with its own title.
		/// </summary>
		public string CONNECT_ERR_LINE_1;
		public string CONNECT_ERR_LINE_2;
		public string CONNECT_ERR_LINE_3;
		public string CONNECTING;
		public string SEARCHING_FOR;
		public string COLLECTING_MEASUREMENTS_TO_UPLOAD;
		public string NO_RECORDS_FOUND;
		public string NO_RECORDS_ERR_LINE1;
		public string NO_RECORDS_ERR_LINE2;
		public string UPLOAD_SUCCESS_LINE1;
		public string UPLOAD_SUCCESS_LINE2;
		public string UPLOAD_ERR_TITLE;
		public string UPLOAD_ERR_LINE1;
		public string UPLOAD_ERR_LINE2;
	}
}
