// Stand-in for Android.Media.ExifInterface: reports no EXIF tags, so images are used as decoded.
namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public ExifInterface(string filename) { }

        public string GetAttribute(string tag) { return null; }
    }
}
