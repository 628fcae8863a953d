// Stand-in for Android.Content (+ .PM, .Res): contexts, intents, shared preferences, package info and resources, run headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
        ExcludeFromRecents = 0x00800000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";

        private static readonly Resources resources = new Resources();

        public AssetManager Assets { get { return new AssetManager(); } }

        public ContentResolver ContentResolver { get { return new ContentResolver(); } }

        public Context ApplicationContext { get { return Android.App.Application.Context; } }

        public Java.IO.File ExternalCacheDir
        {
            get { return new Java.IO.File(Directory.CreateDirectory(Path.Combine(Device.DataDir, "cache")).FullName); }
        }

        public PackageManager PackageManager { get { return new PackageManager(); } }

        public Resources Resources { get { return resources; } }

        public string PackageName { get { return Device.PackageName; } }

        /// <summary>
        /// The mode is ignored in this stub. Each call makes a new object that reads the file as it
        /// is at that moment, unlike Android, which hands out one shared instance per name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return new SharedPreferences(name); }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case LocationService: return new Android.Locations.LocationManager();
                default: return null;
            }
        }

        public void SendBroadcast(Intent intent) { Device.Broadcasts.Add(intent); }

        public void StartActivity(Intent intent) { Device.StartActivity(null, intent, -1); }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly List<string> categories = new List<string>();

        public Intent() { }

        public Intent(Context packageContext, System.Type type) { ActivityType = type; }

        public Intent(string action) { Action = action; }

        /// <summary>The activity class of an explicit intent; null for an implicit one.</summary>
        internal System.Type ActivityType { get; }

        public string Action { get; private set; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ICollection<string> Categories { get { return categories; } }
        public Bundle Extras { get; } = new Bundle();

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent("android.intent.action.CHOOSER");
            chooser.Extras.Put(ExtraIntent, target);
            chooser.Extras.Put("android.intent.extra.TITLE", title);
            return chooser;
        }

        /// <summary>Null (no app can handle it) unless the host sets Device.CameraAvailable.</summary>
        public ComponentName ResolveActivity(PackageManager pm)
        {
            // The intent and package manager are ignored in this stub. Any intent resolves to the
            // same camera component or to null. Android instead looks for an activity whose
            // filters match the intent.
            return Device.CameraAvailable ? new ComponentName("com.android.camera", "Camera") : null;
        }

        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }

        public string GetStringExtra(string name) { return Extras.GetString(name); }
        public IParcelable GetParcelableExtra(string name) { return Extras.GetParcelable(name); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return Extras.ContainsKey(name) ? Extras.GetBoolean(name) : defaultValue; }
        public int GetIntExtra(string name, int defaultValue) { return Extras.ContainsKey(name) ? Extras.GetInt(name) : defaultValue; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        bool Commit();
        ISharedPreferencesEditor PutString(string key, string value);
    }

    /// <summary>Preferences kept as a JSON file per name in Device.DataDir, written on Commit.</summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly object fileLock = new object();
        private readonly string path;
        private readonly Dictionary<string, string> values;
        private readonly Dictionary<string, string> edits = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            path = Path.Combine(Device.DataDir, "shared_prefs", name + ".json");
            lock (fileLock)
                values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        /// <summary>
        /// This stub returns the preferences object itself, so every editor taken from it shares
        /// one set of pending edits. On Android, each Edit call gives a separate editor.
        /// </summary>
        public ISharedPreferencesEditor Edit() { return this; }

        public string GetString(string key, string defValue) { return values.TryGetValue(key, out var value) ? value : defValue; }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            edits[key] = value;
            return this;
        }

        public bool Commit()
        {
            lock (fileLock)
            {
                var stored = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                foreach (var edit in edits)
                    stored[edit.Key] = values[edit.Key] = edit.Value;
                edits.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(stored));
            }
            // This stub returns true whenever it gets this far, and a failed read or write throws
            // instead. On Android, commit reports a failed write by returning false.
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>Version from the manifest's android:versionName; only the app's own package is installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Device.PackageName)
                throw new NameNotFoundException();
            return new PackageInfo { VersionName = ResourceTable.ManifestVersionName() };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public class Theme : Java.Lang.Object
        {
        }
    }

    public class AssetManager : Java.Lang.Object
    {
    }
}
