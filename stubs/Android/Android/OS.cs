// Stand-in for Android.OS (bundles, build info, storage) and Android.Runtime (JNI handle ownership).
using System.Collections.Generic;
using System.IO;
using Android.Host;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        N = 24
    }

    public static class Build
    {
        public static string Brand { get { return "standin"; } }
        public static string Device { get { return "headless"; } }
        public static string Display { get { return "standin-1"; } }
        public static string Model { get { return "Headless"; } }
        public static string Product { get { return "standin"; } }

        public static class VERSION
        {
            /// <summary>
            /// Always API 24 here; on a device this reports the platform's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.N; } }
            public static string Codename { get { return "REL"; } }
            public static string Release { get { return "7.0"; } }
        }
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Put(string key, object value) { values[key] = value; }

        public bool ContainsKey(string key) { return values.ContainsKey(key); }

        public void PutBoolean(string key, bool value) { values[key] = value; }
        public void PutString(string key, string value) { values[key] = value; }

        public bool GetBoolean(string key) { return values.TryGetValue(key, out var value) && value is bool b && b; }
        public string GetString(string key) { return values.TryGetValue(key, out var value) ? value as string : null; }
        internal int GetInt(string key) { return values.TryGetValue(key, out var value) && value is int i ? i : 0; }
        public IParcelable GetParcelable(string key) { return values.TryGetValue(key, out var value) ? value as IParcelable : null; }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            // Creates the folder on each read; Android only reports the shared storage path.
            get { return new Java.IO.File(Directory.CreateDirectory(Path.Combine(Device.DataDir, "sdcard")).FullName); }
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
