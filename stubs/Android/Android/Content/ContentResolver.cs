// Stand-in for Android.Content.ContentResolver: a content: or file: uri whose path is an existing file answers with that file.
using System;
using Android.Database;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// One row when the uri's path is an existing file, else none. The "_data" column holds the
        /// path, other columns 0.
        /// </summary>
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Selection, selection arguments and sort order are ignored and no content provider is
            // consulted; on Android the query goes to the provider that owns the uri's authority.
            string path = FilePath(uri);
            if (path == null)
                return new Cursor(projection, null);

            var row = new object[projection.Length];
            for (int i = 0; i < projection.Length; i++)
                row[i] = projection[i] == "_data" ? (object)path : 0;
            return new Cursor(projection, row);
        }

        public string GetType(Uri url)
        {
            string path = FilePath(url);
            if (path == null)
                return null;
            return Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(path).TrimStart('.').ToLower());
        }

        private static string FilePath(Uri uri)
        {
            if (uri == null || (uri.Scheme != "content" && uri.Scheme != "file") || !System.IO.File.Exists(uri.Path))
                return null;
            return uri.Path;
        }

        private class Cursor : ICursor
        {
            private readonly string[] columns;
            private readonly object[] row;

            public Cursor(string[] columns, object[] row)
            {
                this.columns = columns;
                this.row = row;
            }

            public int Count { get { return row == null ? 0 : 1; } }

            public bool MoveToFirst() { return row != null; }

            public int GetColumnIndex(string columnName) { return Array.IndexOf(columns, columnName); }

            public int GetColumnIndexOrThrow(string columnName)
            {
                int index = GetColumnIndex(columnName);
                if (index < 0)
                    throw new ArgumentException("column '" + columnName + "' does not exist");
                return index;
            }

            public int GetInt(int columnIndex) { return Convert.ToInt32(row[columnIndex]); }

            public string GetString(int columnIndex) { return Convert.ToString(row[columnIndex]); }

            public void Close() { }

            public void Dispose() { }
        }
    }
}
