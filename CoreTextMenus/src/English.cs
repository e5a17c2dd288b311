/*
 * Fills the six menu labels of AbstractBaseClass in this namespace with English text, one
 * assignment each, in the constructor.
 */
namespace Core.Text.Menus
{
    public class English : AbstractBaseClass
    {
        public English()
            : base()
        {
            MEASUREMENT_OPTIONS = "Measurement Options";
            BROWSE_RECORDS = "Browse Measurements";
            SETUP = "Device Setup";
            LOAD_APP = "Load Application";
            DEFAULT_LOT = "Default Lot for New Measurements";
            UPLOAD_TO_FRUITMAPS = "Upload to OrchardHub.example";
        }
    }
}
