// Stand-in for Android.Content.ContentUris.
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id)
        {
            // Joins text, so the id lands after any query; Android appends it as a path segment.
            return Uri.Parse(contentUri + "/" + id);
        }
    }
}
