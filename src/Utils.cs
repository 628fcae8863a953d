using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SybeDex
{
    /// <summary>
    /// Platform-neutral helpers: embedded templates, html placeholders, dates, urls and gzip files.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Matches "youtube.com/v/&lt;id&gt;" without scheme or "www.", so the thumbnail url can be built from it.
        /// </summary>
        public static readonly Regex YoutubeVideoRegex = new Regex(@"youtube\.com/v/[\w-]+", RegexOptions.IgnoreCase);

        private static readonly Regex _placeholders = new Regex(@"\[#\w+#\]");

        /// <summary>
        /// Reads the embedded resource "SybeDex.&lt;folder&gt;.&lt;fileName&gt;" as text; null when it is missing.
        /// </summary>
        public static string GetEmbeddedResource(string folder, string fileName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SybeDex." + folder + "." + fileName))
            {
                if (stream == null)
                    return null;
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Fills the Android markers of a template: [#OS#] and [#ASSETS#] (the base path of the app's assets).
        /// </summary>
        public static string HtmlReplaceOS(string html)
        {
            return html.Replace("[#OS#]", "android").Replace("[#ASSETS#]", "file:///android_asset/");
        }

        /// <summary>
        /// Removes every [#...#] placeholder that is still unfilled.
        /// </summary>
        public static string CleanTags(string html)
        {
            return _placeholders.Replace(html, "");
        }

        /// <summary>
        /// ISO week number, as used in the Netherlands.
        /// </summary>
        public static int GetWeek(DateTime date)
        {
            return ISOWeek.GetWeekOfYear(date);
        }

        public static bool IsUrlValid(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static void Zip(string sourceFile, string targetFile)
        {
            using (FileStream source = File.OpenRead(sourceFile))
            using (FileStream target = File.Create(targetFile))
            using (GZipStream zip = new GZipStream(target, CompressionMode.Compress))
                source.CopyTo(zip);
        }

        /// <summary>
        /// Unpacks the gzipped embedded resource "SybeDex.&lt;folder&gt;.&lt;fileName&gt;" to targetFile; does nothing when it is missing.
        /// </summary>
        public static void UnzipEmbeddedFileResource(string folder, string fileName, string targetFile)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SybeDex." + folder + "." + fileName))
            {
                if (stream == null)
                    return;
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress))
                using (FileStream target = File.Create(targetFile))
                    zip.CopyTo(target);
            }
        }
    }
}
