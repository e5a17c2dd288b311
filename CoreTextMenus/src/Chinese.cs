/*
 * Fills all six menu labels with Chinese text in the constructor. Each assignment writes its own
 * field, so the order of the assignments has no effect.
 */
namespace Core.Text.Menus
{
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            MEASUREMENT_OPTIONS = "选择型号";
            BROWSE_RECORDS = "浏览测量";
            SETUP = "安装仪器";
            LOAD_APP = "加载应用程序";
            DEFAULT_LOT = "新测量的默认批次";
            UPLOAD_TO_FRUITMAPS = "上传至 OrchardHub.example";
        }
    }
}
