// DecryptAes is a stand-in: the program's hidden strings stay hidden, so it decodes nothing and
// hands its argument back. The other helpers do their real work.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Simulator.ServiceClasses
{
    public static class StringHelpers
    {
        /// <summary>
        /// Stand-in: returns the value as written, undecoded.
        /// </summary>
        public static string DecryptAes(string value)
        {
            return value;
        }

        /// <summary>
        /// Each character of text minus the key character at the same place, the key repeated
        /// over the whole text; the result is as long as text.
        /// </summary>
        public static string AbsDiffCharCodes(string key, string text)
        {
            if (text == null || string.IsNullOrEmpty(key)) return text;
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
                result.Append((char)Math.Abs(text[i] - key[i % key.Length]));
            return result.ToString();
        }

        /// <summary>
        /// Repeats value until it is exactly length characters long.
        /// </summary>
        public static string RepeatToLength(string value, int length)
        {
            if (string.IsNullOrEmpty(value)) return new string(' ', length);
            StringBuilder result = new StringBuilder(length);
            while (result.Length < length) result.Append(value);
            return result.ToString(0, length);
        }

        /// <summary>
        /// Replaces the first span from start to end, both markers included; returns text unchanged
        /// when there is no such span.
        /// </summary>
        public static string ReplaceBetween(string text, string start, string end, string replacement)
        {
            int from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0) return text;
            int to = text.IndexOf(end, from + start.Length, StringComparison.Ordinal);
            if (to < 0) return text;
            return text.Substring(0, from) + replacement + text.Substring(to + end.Length);
        }

        /// <summary>
        /// The visible text of HTML: tags removed, entities decoded.
        /// </summary>
        public static string StripHtml(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
        }
    }
}
