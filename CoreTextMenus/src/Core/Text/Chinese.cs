/*
 * Supplies the Chinese text for the core screens: the constructor assigns the base-class string
 * fields one after another, so the texts are ready as soon as an instance exists. Nothing is
 * computed; a caller picks this class to get Chinese text and reads the fields directly.
 */
namespace Core.Text 
{ 
	public class Chinese : AbstractBaseClass
	{
		public Chinese()
		{
// PROCESSING_MEASUREMENT further down repeats this group's FRUITMAPS_PROCESSING_MEASUREMENT text,
// but the two are separate fields.
FRUITMAPS_UPLOADING = "上传...";
FRUITMAPS_PROCESSING_MEASUREMENT = "加工测量";
FRUITMAPS_ERROR_UPLOADING = "错误上传";
FRUITMAPS_ERROR_UPLOADING_DEVICE_UNKNOWN = "设备未知";
FRUITMAPS_ERROR_UPLOADING_LINE_1 = "此设备尚未在 FruitMaps.com.com 上注册";
FRUITMAPS_ERROR_UPLOADING_LINE_2 = "请继续进入您在 fruitmaps.com 上的帐户并添加此内容";
FRUITMAPS_ERROR_UPLOADING_LINE_3 = "仪器作为一个设备, 然后再试一次。";
FRUITMAPS_UPLOAD_TO = "上传至 fruitmaps.com";
FRUITMAPS_UPLOADED = "上传";
DM = "干物质";
EST_INTERNAL_TEMP = "内部温度";
MEASURE_OTHER_LOCATION = "测量其他位置或水果";
HIGH_CONFIDENCE = "高信心";
LOW_CONFIDENCE = "信心不足";
READING_GPS = "阅读 gps";
UNKNOWN = "未知";
SPLASH_BUTTON_1_PREFIX = "按";
SPLASH_BUTTON_1_SUFFIX = "以录制测量";
SPLASH_BUTTON_2_PREFIX = "按";
SPLASH_BUTTON_2_SUFFIX = "以查看主菜单";
READY = "准备";
LOCK = "锁";
COLLECTING_MEASUREMENT = "采集测量";
PROCESSING_MEASUREMENT = "加工测量";
CALCULATING_RESULTS = "计算结果";
WAITING_FOR_VOLTAGE_STABILITY = "电压稳定在等待";
RECORDING_REFERENCE_SPECTRA = "记录参考光谱";
RECORDING_SPECIMEN_SPECTRA = "记录标本谱";
BUTTON_DETECTED_LINE_1 = "检测到的按钮!";
BUTTON_DETECTED_LINE_2 = "你想中止当前的测量?";
INTERPOLATING_WAVELENGTHS = "插值的波长";
TESTING_INTERNAL_FLASH = "测试内部闪存";
INDEXING_DATA = "索引数据";
VERIFYING_INDEX = "验证索引";
TESTING_SPECTROMETER_AND_LAMP = "测试光谱仪和灯...";
VERIFYING_BATTERY = "验证电池...";
INITIALIZING_GPS = "初始化 GPS...";
LOADING_SETTINGS = "加载设置...";
CHECKING_SD_CARD = "检查 SD 卡...";
INITIALIZING = "初始化...";
LOADING_APP = "装载型号...";
CURRENT_APP = "电流模型";
INFORMATION = "信息";
WARNING = "警告";
ERROR = "错误";
SAVING = "保存...";
PROCESSING = "处理...";
MEASURING = "测量...";
PROCESSING_LINE_1 = "测量完成。 正在计算结果。";
PROCESSING_LINE_2 = "";
PROCESSING_LINE_3 = "";
MEASURING_LINE_1 = "不要移动仪器或水果。 为了获得";
MEASURING_LINE_2 = "最佳性能扫描水果最宽的部分。";
MEASURING_LINE_3 = "";
// Entry alphabets hold only ASCII: 11 characters for decimals (ten digits plus the dot) and 10 for
// whole numbers.
DECIMAL_NUMBER_ENTRY_ALPHABET = "0123456789.";
NUMBER_ENTRY_ALPHABET = "0123456789";
// 38 characters: 26 capital letters, underscore, hyphen and ten digits; there are no lower-case
// letters in the set.
ENTER_RECORD_PREFIX_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_-0123456789";
ENABLED = "启用";
DISABLED = "残疾人";
YES = "对";
NO = "没有";
OF = "的";
LOT = "很多";
RECORDS = "记录";
// These two keep Latin abbreviations and the σ symbol instead of Chinese words.
AVG_DM_PERC = "Avg DM %";
STDEV = "SD σ";
ENTER_RECORD_PREFIX_PROMPT = "输入作为新的测量前缀使用的文本.";
// In the C# literal, \n is a line break and each \\ is one backslash, so the screen shows
// Farm1\Plot05\Row03\Plant003 on its own line, with backslashes between the levels of a lot name.
EDIT_LOTS_MANUALLY_INSTRUCTIONS = "使用反斜杠分隔手, 例如\nFarm1\\Plot05\\Row03\\Plant003";
	        CHANGE_LOT_NO = "更改批号#";
	        CHANGE_SAMPLE_NO = "更改样品#";
	        VIEW_SPECTRA = "查看谱";
	        MEASUREMENT_DETAILS = "测量细节";
	        RENAME_RECORD = "重命名测量";
	        DELETE_MEASUREMENT = "删除测量";
		ADVANCED = "先进";
		SELECT_RECENTLY_USED_LOTS = "选择最近使用的手数";
		SELECT_LOTS_FROM_LIST = "从列表中选择批次";
		EDIT_LOTS_MANUALLY = "手动输入批次";
		BATTERY_LOW = "电量不足!";
		SHUTTING_DOWN_GPS = "关闭 GPS...";
		SHUTTING_DOWN = "关闭...";
		SD_CARD_MISSING = "SD卡已丢失或损坏";
		CONFIRM_DELETE_LINE_1 = "你想永久删除此测量?";
		CONFIRM_DELETE_LINE_2 = "";
		PRESS_LEFT_TO_ABORT = "按左键中止";
		PRESS_RIGHT_TO_CONFIRM = "按右键确认";
		PRESS_RIGHT_TO_CONTINUE = "按右继续";
		PRESS_RIGHT_TO_ABORT = "按右中止";
		PRESS_LEFT_TO_RETRY = "按左键重试";
		SCROLL_UP_AND_DOWN_TO_SELECT_NUMBERS = "上下滚动来选择号码";
		SCROLL_UP_AND_DOWN_TO_SELECT_CHARACTERS = "上下滚动来选择字符";
		SCROLL_RIGHT_PAST_THE_VALUE_ENTERED_TO_CONTINUE = "滚动右侧以前输入的值继续";
		SCROLL_LEFT_PAST_THE_VALUE_ENTERED_TO_ABORT = "向左滚动过去的输入值中止";
		UNSUPPORTED_RECORD_VERSION = "不支持的记录版本";
		}
	}
}
