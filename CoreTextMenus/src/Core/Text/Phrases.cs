using Core.Text.Menus;

namespace Core.Text
{
    /// <summary>
    /// This guy contains phrases for the application.  To set the language, use the Phrases.Set(...) method; e.g.,
    /// 
    /// Phrases.Set(Language.ENGLISH);
    /// </summary>
    public static class Phrases
    {
        /// <summary>
        /// Languages supported.
        /// </summary>
        public enum Language : byte
        {
            /// <summary>
            /// The enum is byte-backed, so it fits a one-byte stored setting. The member order
            /// fixes the numeric values: ENGLISH is 0 and HEBREW is 4. Reordering would change what
            /// any stored value means.
            /// </summary>
            ENGLISH,
            SPANISH,
            PORTUGUESE,
            CHINESE,
            HEBREW
        }

        /// <summary>
        /// This is the current language for the application.
        /// </summary>
        public static AbstractBaseClass Common = null;

        /// <summary>
        /// This is "English" in English, etc.
        /// </summary>
        public static string ENGLISH = "English";
        /// <summary>
        /// These are language names for the language menu, written in each language's own script
        /// where given.
        /// </summary>
        public static string PORTUGUESE = "Português";
        public static string SPANISH = "Spanish";
        public static string CHINESE = "中文";
        public static string HEBREW = "עברית";

        /// <summary>
        /// This method sets the Common object to the language pack specified.
        /// </summary>
        /// <param name="aLanguage"></param>
        public static void Set(Language aLanguage)
        {
            // The checks are independent ifs. Only the matching one assigns, and each call builds
            // a fresh pack. Hebrew has no text pack of its own and takes the English one.
            if (aLanguage == Language.ENGLISH || aLanguage == Language.HEBREW) Common = new English();
            if (aLanguage == Language.PORTUGUESE) Common = new Portuguese();
            if (aLanguage == Language.CHINESE) Common = new Chinese();
            if (aLanguage == Language.SPANISH) Common = new Spanish();
        }
    }
}
