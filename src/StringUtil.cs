using System;

namespace com.sybeno.DSELib
{
    public class StringUtil
    {
        /// <summary>
        /// Gives the text after the last separator, or "" when there is none; "a.b.pdf" gives "pdf".
        /// </summary>
        public static String getLastStr(String str, char separator)
        {
            int index = str.LastIndexOf(separator);
            return index < 0 ? "" : str.Substring(index + 1);
        }
    }
}
