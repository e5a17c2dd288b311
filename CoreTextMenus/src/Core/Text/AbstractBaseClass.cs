/*
 * Declares the display strings for the core screens as public string fields, grouped by the screen
 * or flow that shows them. A language subclass assigns the fields from its constructor, and
 * callers read them straight off that instance. A field the subclass never assigns stays null, the
 * C# default for strings.
 */
namespace Core.Text 
{ 
	/// <summary>
	/// Abstract, so only a language subclass can be created; the fields are public and writable, so
	/// any holder of the instance can replace a text at run time.
	/// </summary>
	public abstract class AbstractBaseClass 
	{
		public string FRUITMAPS_UPLOADING;
		public string FRUITMAPS_PROCESSING_MEASUREMENT;
		public string FRUITMAPS_ERROR_UPLOADING;
		public string FRUITMAPS_ERROR_UPLOADING_DEVICE_UNKNOWN;
		/// <summary>
		/// The three FRUITMAPS_ERROR_UPLOADING_LINE_ fields hold one message split over three
		/// lines, read in order 1, 2, 3.
		/// </summary>
		public string FRUITMAPS_ERROR_UPLOADING_LINE_1;
		public string FRUITMAPS_ERROR_UPLOADING_LINE_2;
		public string FRUITMAPS_ERROR_UPLOADING_LINE_3;
		public string FRUITMAPS_UPLOAD_TO;
		public string FRUITMAPS_UPLOADED;
		public string DM;
		public string EST_INTERNAL_TEMP;
		public string MEASURE_OTHER_LOCATION;
		public string HIGH_CONFIDENCE;
		public string LOW_CONFIDENCE;
		public string READING_GPS;
		public string UNKNOWN;
		public string OF;
		public string LOCK;
		public string LOT;
		public string RECORDS;
		public string AVG_DM_PERC;
		public string STDEV;
		public string EDIT_LOTS_MANUALLY_INSTRUCTIONS;
		
		/// <summary>
		/// Each PREFIX and SUFFIX pair is one sentence cut in two, so other content can sit between
		/// the halves.
		/// </summary>
		public string SPLASH_BUTTON_1_PREFIX; 
		public string SPLASH_BUTTON_1_SUFFIX;
		public string SPLASH_BUTTON_2_PREFIX; 
		public string SPLASH_BUTTON_2_SUFFIX;
		public string READY; 
		public string COLLECTING_MEASUREMENT; 
		public string PROCESSING_MEASUREMENT; 
		public string CALCULATING_RESULTS; 
		public string WAITING_FOR_VOLTAGE_STABILITY; 
		public string RECORDING_REFERENCE_SPECTRA; 
		public string RECORDING_SPECIMEN_SPECTRA; 
		public string BUTTON_DETECTED_LINE_1;
		public string BUTTON_DETECTED_LINE_2;
		public string INTERPOLATING_WAVELENGTHS; 
		public string TESTING_INTERNAL_FLASH; 
		public string INDEXING_DATA; 
		public string VERIFYING_INDEX; 
		public string TESTING_SPECTROMETER_AND_LAMP; 
		public string VERIFYING_BATTERY; 
		public string INITIALIZING_GPS; 
		public string LOADING_SETTINGS; 
		public string LOADING_APP; 
		public string CHECKING_SD_CARD; 
		public string INITIALIZING; 
		public string CURRENT_APP; 
		public string INFORMATION;
		public string WARNING;
		public string ERROR;
		public string SAVING; 
		public string PROCESSING; 
		public string PROCESSING_LINE_1;
		public string PROCESSING_LINE_2;
		public string PROCESSING_LINE_3;
		public string MEASURING; 
		public string MEASURING_LINE_1;
		public string MEASURING_LINE_2;
		public string MEASURING_LINE_3;
		/// <summary>
		/// The ALPHABET fields list the characters offered during entry, one per string position,
		/// so each language instance sets its own character set.
		/// </summary>
		public string NUMBER_ENTRY_ALPHABET;
		public string DECIMAL_NUMBER_ENTRY_ALPHABET;
		public string ENTER_RECORD_PREFIX_ALPHABET;
		
		public string ENABLED;
		public string DISABLED;
		public string YES;
		public string NO;

		public string ENTER_RECORD_PREFIX_PROMPT; 
		public string VIEW_SPECTRA; 
		public string ADVANCED; 
		public string SELECT_RECENTLY_USED_LOTS;
		public string SELECT_LOTS_FROM_LIST;
		public string EDIT_LOTS_MANUALLY;
		public string MEASUREMENT_DETAILS; 
		public string RENAME_RECORD; 
		public string CHANGE_LOT_NO; 
		public string CHANGE_SAMPLE_NO; 
		public string DELETE_MEASUREMENT; 
		public string BATTERY_LOW;
		public string SHUTTING_DOWN_GPS; 
		public string SHUTTING_DOWN;
		public string SD_CARD_MISSING; 
		public string CONFIRM_DELETE_LINE_1; 
		public string CONFIRM_DELETE_LINE_2; 
		public string PRESS_LEFT_TO_ABORT; 
		public string PRESS_RIGHT_TO_CONFIRM; 
		public string PRESS_RIGHT_TO_CONTINUE; 
		public string PRESS_RIGHT_TO_ABORT; 
		public string PRESS_LEFT_TO_RETRY; 
		/// <summary>
		/// Instructions for the entry screens: up and down change the character, and moving right
		/// or left past the value ends entry.
		/// </summary>
		public string SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS; 
		public string SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS; 
		public string SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE; 
		public string SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT; 
		public string UNSUPPORTED_RECORD_VERSION;
	} 
}
