/*
 * Holds the app's shared keys and values: the preferences file name, the setting keys that
 * AppUtils saves and loads, a club colour string, a menu speed, and integer codes for choosing a
 * club, choosing or taking photos and videos, and media types.
 */
namespace SybeDex
{
    public static class AppConstants
    {
        public const string PREFSKEY = "sybedex2";

        public static string SETTINGSID = "9999999";

        public static string VIEWEDCONDITIONS = "conditions";

        public static string CLUBCOLOR = "#0c60aa";

        public static string CLUBCODE = "clubcode";

        public static string LOCATIONENABLED = "location";

        public static int MENUSPEED = 150;

        public static int SELECTCLUB = 0;

        public static int SELECTPHOTO = 3;
        public static int SELECTVIDEO = 4;

        public static int TAKEPHOTO = 5;
        public static int TAKEVIDEO = 6;

        public static int IMAGE = 98;
        public static int VIDEO = 99;
    }
}
