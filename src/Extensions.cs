using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SybeDex.DAL;

namespace SybeDex
{
    /// <summary>
    /// Extension methods shared by the whole app. Translate is also called as Extensions.Translate("key").
    /// </summary>
    public static class Extensions
    {
        private static readonly CultureInfo _nl = new CultureInfo("nl-NL");

        /// <summary>
        /// The text of the translation with this code (case-insensitive); the code itself when there is none.
        /// </summary>
        public static string Translate(this string code)
        {
            return DataManager.GetTranslation(code)?.Tekst ?? code;
        }

        /// <summary>
        /// Null-safe: null gives "".
        /// </summary>
        public static string ToStringSave(this string s)
        {
            return s ?? "";
        }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public static int ToInt(this string s)
        {
            int i;
            int.TryParse(s, out i);
            return i;
        }

        public static string ToStringNL(this DateTime date, string format)
        {
            return date.ToString(format, _nl);
        }

        /// <summary>
        /// Adds the pair only when value is not empty.
        /// </summary>
        public static void AddIfNotEmpty(this Dictionary<string, string> dict, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
                dict[key] = value;
        }

        /// <summary>
        /// Replaces the open and close tags of the given element, keeping what is between them.
        /// </summary>
        public static string RemoveHtmlTagButLeaveContent(this string html, string tag, string replacement)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            return Regex.Replace(html, "</?" + tag + @"\b[^>]*>", replacement, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A shuffled copy; the list itself is left unchanged.
        /// </summary>
        public static List<T> RandomList<T>(this List<T> list)
        {
            List<T> copy = new List<T>(list);
            copy.Shuffle();
            return copy;
        }

        /// <summary>
        /// The tracking name of an Android screen name; "" when the screen is not tracked.
        /// </summary>
        public static string Analytics(this string screenName)
        {
            return DataManager.GetAnalytics(screenName)?.ScreenGA ?? "";
        }

        /// <summary>
        /// The same task without its result type; it keeps its faulted or cancelled state.
        /// </summary>
        public static Task DiscardResult<T>(this Task<T> task)
        {
            return task;
        }

        /// <summary>
        /// Runs the callback; an exception is reported through AppData.ReportError and not rethrown.
        /// </summary>
        public static void ExecuteAndReportErrors(this Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                AppData.ReportError(ex.Message, ex);
            }
        }

        public static void ExecuteAndReportErrors<T>(this Action<T> action, T arg)
        {
            try
            {
                action(arg);
            }
            catch (Exception ex)
            {
                AppData.ReportError(ex.Message, ex);
            }
        }
    }
}
