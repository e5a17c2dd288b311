namespace Core.Utils
{
    /// <summary>
    /// Three-way comparison for the sorts: negative, zero or positive as a is below, equal to or above b.
    /// </summary>
    public static class Tools
    {
        public static int Compare(long a, long b)
        {
            return a < b ? -1 : (a > b ? 1 : 0);
        }

        public static int Compare(float a, float b)
        {
            return a < b ? -1 : (a > b ? 1 : 0);
        }
    }
}
