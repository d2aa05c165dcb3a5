using System;

namespace AlnoLor
{
    public static class LTStringEx
    {
        /// <summary>
        /// Splits at every occurrence of the separator, keeping empty parts.
        /// </summary>
        public static string[] Split(string text, string separator)
        {
            return text.Split(new[] { separator }, StringSplitOptions.None);
        }
    }
}
