// Stand-in for Android.Provider (DocumentsContract, MediaStore): names and uris only, no provider behind them.
using Android.Content;
using Uri = Android.Net.Uri;

namespace Android.Provider
{
    public sealed class DocumentsContract : Java.Lang.Object
    {
        /// <summary>
        /// True for a content uri with path "/document/&lt;id&gt;", as a documents provider hands out.
        /// </summary>
        public static bool IsDocumentUri(Context context, Uri uri)
        {
            // Only scheme and path prefix are checked; Android also requires a documents provider
            // authority.
            return "content".Equals(uri.Scheme) && uri.Path != null && uri.Path.StartsWith("/document/");
        }

        public static string GetDocumentId(Uri documentUri)
        {
            // Nothing is checked; Android throws IllegalArgumentException for a non-document uri.
            return documentUri.Path.Substring("/document/".Length);
        }

        public static class Document
        {
            public const string ColumnFlags = "flags";
            public const int FlagVirtualDocument = 512;
        }
    }

    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Audio
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get { return Uri.Parse("content://media/external/audio/media"); } }
            }
        }

        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get { return Uri.Parse("content://media/external/images/media"); } }
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Uri ExternalContentUri { get { return Uri.Parse("content://media/external/video/media"); } }
            }
        }

        public static class MediaColumns
        {
            public const string Data = "_data";
        }
    }
}
