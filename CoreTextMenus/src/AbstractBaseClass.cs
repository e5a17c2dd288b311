/*
 * Declares six public, mutable string fields. Each language subclass in this namespace sets all
 * six of them in its constructor.
 */
namespace Core.Text.Menus
{
    public abstract class AbstractBaseClass
    {
        public string MEASUREMENT_OPTIONS;
        public string BROWSE_RECORDS;
        public string UPLOAD_TO_FRUITMAPS;
        public string DEFAULT_LOT;
        public string SETUP;
        public string LOAD_APP;
    }
}
