/*
 * Resolves Android content and file URIs to file-system paths, and answers small file questions:
 * MIME type, extension and the virtual-document flag. GetPath handles document URIs from the
 * external storage, downloads and media providers, turning each document id into either a path or
 * a content query. For other URIs it falls back to the content and file schemes. Content queries
 * go through GetDataColumn, which reads the _data column of the first row. Any case that cannot be
 * resolved yields null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Webkit;

using Java.IO;
using Uri = Android.Net.Uri;
using File = Java.IO.File;

namespace SybeDex.Droid.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// For content URIs, the ContentResolver is asked. For anything else, the extension is
        /// taken from the URL text and looked up in lowercase. Null comes back when the type is
        /// unknown.
        /// </summary>
        public static string GetMimeType(Uri uri)
        {
            string mimeType = null;
            if (uri.Scheme.Equals("content"))
            {
                mimeType = Application.Context.ContentResolver.GetType(uri);
            }
            else
            {
                String extension = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
                mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
            }

            return mimeType;
        }
        /// <summary>
        /// "photo.JPG" gives "jpg" and "a.tar.gz" gives "gz". A name with no dot, or only a leading
        /// dot such as ".hidden", gives "".
        /// </summary>
        public static string GetFileExtension(File file)
        {
            string name = file.Name;
            if (name.LastIndexOf(".") != -1 && name.LastIndexOf(".") != 0)
                return name.Substring(name.LastIndexOf(".") + 1).ToLower();
            return "";
        }
        /// <summary>
        /// Only the file name is lowercased, so extensions must be passed in lowercase; ".jpg" then
        /// matches "A.JPG".
        /// </summary>
        public static bool HasFileExtension(File file, string[] extensions)
        {
            foreach (var extension in extensions)
            {
                if (file.Name.ToLower().EndsWith(extension))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Copies the whole file into memory through the reader's base stream, so the bytes are not
        /// decoded as text.
        /// </summary>
        public static async Task<byte[]> ConvertToByteArray(string path)
        {
            using (var sourceStream = new StreamReader(path))
            {
                using (MemoryStream memstream = new MemoryStream())
                {
                    await sourceStream.BaseStream.CopyToAsync(memstream);
                    return memstream.ToArray();
                }
            }
        }

        public static string GetPath(Context context, Uri uri)
        {
            // Document URIs are only recognised on KitKat and later; otherwise the plain scheme
            // branches below apply.
            if ((Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) && DocumentsContract.IsDocumentUri(context, uri))
            {
                if (IsExternalStorageDocument(uri))
                {
                    // An id like "primary:DCIM/x.jpg" maps to the external storage directory plus
                    // "/DCIM/x.jpg". Other volumes fall through to null.
                    string[] split = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = split[0];

                    if ("primary".Equals(type))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    string id = DocumentsContract.GetDocumentId(uri);
                    // Newer platform versions hand out "raw:<path>" ids, which hold the path itself;
                    // any other id that is not a number has no row to look up.
                    if (id.StartsWith("raw:"))
                        return id.Substring("raw:".Length);
                    long downloadId;
                    if (!long.TryParse(id, out downloadId))
                        return null;
                    // A numeric id is appended to the public downloads URI and its _data column is
                    // queried.
                    Uri contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), downloadId);
                    return GetDataColumn(context, contentUri, null, null);
                }
                else if (IsMediaDocument(uri))
                {
                    // An id such as "image:42" queries the image store for the row with _id 42.
                    string[] split = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = split[0];
                    Uri contentUri = null;
                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    // Types other than image, video or audio have no content uri to query.
                    if (contentUri == null)
                        return null;

                    string selection = "_id=?";
                    string[] selectionArgs = new string[] { split[1] };
                    return GetDataColumn(context, contentUri, selection, selectionArgs);
                }
            }
            else
            {
                // URIs that are not documents: content URIs are queried directly, and file URIs
                // return their path.
                if ("content".Equals(uri.Scheme))
                {
                    return GetDataColumn(context, uri, null, null);
                }
                else if ("file".Equals(uri.Scheme))
                {
                    return uri.Path;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the _data column of the first matching row, or null when the cursor is null or
        /// empty. GetColumnIndexOrThrow throws when the column is missing. The finally block closes
        /// the cursor on every exit.
        /// </summary>
        public static string GetDataColumn(Context context, Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column = "_data";
            string[] projection = { column };


            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int columnIndex = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(columnIndex);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }

        /// <summary>
        /// True when the document's flags hold the virtual-document flag; the cursor is always
        /// closed, even when reading it throws.
        /// </summary>
        public static bool IsVirtualDocument(Context context, Uri uri)
        {
            // Before KitKat, and for URIs that are not documents, the answer is false without a
            // query.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(context, uri))
            {
                ICursor cursor = null;
                int flags = 0;
                try
                {
                    cursor = context.ContentResolver.Query(uri, new[] { DocumentsContract.Document.ColumnFlags }, null, null, null);
                    if (cursor != null && cursor.MoveToFirst())
                        flags = cursor.GetInt(0);
                }
                finally
                {
                    if (cursor != null)
                        cursor.Close();
                }

                // With no row, flags stays 0 and the result is false.
                return (flags & DocumentsContract.Document.FlagVirtualDocument) != 0;
            }
            return false;
        }

        public static bool IsExternalStorageDocument(Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static bool IsDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool IsMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        public static bool IsGoogleDrive(Uri uri)
        {
            return "com.google.android.apps.docs.storage".Equals(uri.Authority);
        }
    }
}
