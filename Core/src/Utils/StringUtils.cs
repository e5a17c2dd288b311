namespace Core.Utils
{
    /// <summary>
    /// String helpers missing from the NETMF base library.
    /// </summary>
    public static class StringUtils
    {
        public static string Replace(string aValue, string aFind, string aReplace)
        {
            if (aValue == null || aFind == null || aFind.Length == 0)
                return aValue;
            return aValue.Replace(aFind, aReplace);
        }

        /// <summary>
        /// The text after the first aStart up to the next aEnd, or to the end of the text when no
        /// aEnd follows; "" when aStart is not found.
        /// </summary>
        public static string Between(string aValue, string aStart, string aEnd)
        {
            return Between(aValue, aStart, aEnd, false);
        }

        /// <summary>
        /// Like Between, but "" unless aEnd follows aStart.
        /// </summary>
        public static string BetweenExact(string aValue, string aStart, string aEnd)
        {
            return Between(aValue, aStart, aEnd, true);
        }

        private static string Between(string aValue, string aStart, string aEnd, bool aEndRequired)
        {
            int start = aValue.IndexOf(aStart);
            if (start == -1)
                return "";
            start += aStart.Length;
            int end = aValue.IndexOf(aEnd, start);
            if (end == -1)
                return aEndRequired ? "" : aValue.Substring(start);
            return aValue.Substring(start, end - start);
        }

        /// <summary>
        /// Fixed-point text with aDecimals decimals and a point as separator, e.g. 3.14159, 2 gives "3.14".
        /// </summary>
        public static string Format(this double aValue, int aDecimals)
        {
            return aValue.ToString("F" + aDecimals, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps only the characters of aValue that are in aAlphabet.
        /// </summary>
        public static string GetCharactersInAlphabet(string aValue, string aAlphabet)
        {
            string result = "";
            foreach (char c in aValue)
                if (aAlphabet.IndexOf(c) > -1)
                    result += c;
            return result;
        }

        public static string GetNumericCharacters(string aValue)
        {
            return GetCharactersInAlphabet(aValue, "0123456789");
        }

        /// <summary>
        /// aValue with leading zeros to aWidth digits, e.g. 7, 3 gives "007".
        /// </summary>
        public static string ZeroPadString(int aValue, int aWidth)
        {
            string result = aValue.ToString();
            while (result.Length < aWidth)
                result = "0" + result;
            return result;
        }
    }
}
