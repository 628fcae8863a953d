/*
 * Static helpers shared across screens: system settings, permission results, colours, screen
 * tracking, media paths, alerts, list shuffling, unit and screen sizes, fonts, version and device
 * text, network reachability, stored settings and Base64 encoding of media. Several helpers build
 * on one another. Track reads the club code through LoadSetting. CheckIfHostsReachable first asks
 * IsNetworkAvailable and then CheckHost for each host. ConvertImageToBase64String decodes a
 * downsampled bitmap with LoadAndResizeBitmap and then turns it upright with RotateBitmap.
 * SaveSetting and LoadSetting share one private preferences file named by AppConstants.PREFSKEY.
 */
using Android.App;
using Android.Content;
using Android.Text;
using Android.Renderscripts;
using Android.Graphics;
using Android.Content.PM;
using Android.Database;
using Android.Util;
using Android.Support.V4.Content;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Provider;
using Java.IO;
using Debug = System.Diagnostics.Debug;
using Android.Media;
using Android.Net;
using Android.Content.Res;
using Android.Gms.Analytics;
using SybeDex.Droid.Screens.Base;

namespace SybeDex
{
    static class AppUtils
	{
        /// <summary>
        /// Opens the system details screen for this app's own package. NewTask lets a non-activity
        /// context start it. NoHistory and ExcludeFromRecents keep that screen out of the back
        /// stack and the recent-apps list.
        /// </summary>
        public static void ShowSettings(Context context)
        {
            Intent intent = new Intent();
            intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.AddCategory("android.intent.category.DEFAULT");
            intent.SetData(Android.Net.Uri.Parse("package:" + context.PackageName));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.NoHistory);
            intent.AddFlags(ActivityFlags.ExcludeFromRecents);
            context.StartActivity(intent);
        }

        /// <summary>
        /// Returns true only if the array is non-empty and every entry is Granted. The first entry
        /// that is not Granted returns false at once.
        /// </summary>
        public static bool VerifyPermissions(Permission[] grantResults)
        {
            // At least one result must be checked.
            if (grantResults.Length < 1)
            {
                return false;
            }

            // Verify that each required permission has been granted, otherwise return false.
            foreach (Permission result in grantResults)
            {
                if (result != Permission.Granted)
                {
                    return false;
                }
            }
            return true;
        }

        public static Android.Graphics.Color GetColor(int color)
        {
            // Turns the resource colour into ARGB hex text before parsing it, padded to eight
            // digits. For example, 0xFF0C60AA becomes "#ff0c60aa" and 0x00FFFFFF "#00ffffff".
            return Android.Graphics.Color.ParseColor("#" + Java.Lang.Integer.ToHexString(ContextCompat.GetColor(Application.Context, color)).PadLeft(8, '0'));
        }

        /// <summary>
        /// Keeps only the text after the first dot, so "Screens.Home" becomes "Home", while "A.B.C"
        /// becomes "B". A hit is sent only when the Analytics() extension gives a non-empty value
        /// for the name and a club code is saved; the empty default means that with no club code
        /// nothing is sent. The name sent is the club code, an underscore and the screen name.
        /// Automatic activity tracking is turned off, so only these manual hits reach the tracker.
        /// The session timeout is 300 seconds.
        /// </summary>
        public static void Track(string screenName)
        {
            if (screenName.IndexOf('.') != -1)
            {
                string[] parts = screenName.Split('.');
                screenName = parts[1];
            }

            string clubcode = AppUtils.LoadSetting(AppConstants.CLUBCODE, "");

            if (!string.IsNullOrEmpty(screenName.Analytics()) && !string.IsNullOrEmpty(clubcode))
            {
                screenName = clubcode + "_" + screenName;
                System.Console.WriteLine("### TRACK : " + screenName + " ###");
                Tracker mTracker = App.GetTracker();
                mTracker.EnableAutoActivityTracking(false);
                mTracker.SetSessionTimeout(300);
                mTracker.SetScreenName(screenName);
                mTracker.Send(new HitBuilders.ScreenViewBuilder().Build());
            }
        }

        /// <summary>
        /// Looks up the media data column for the given content URI and returns its string from the
        /// first row. It returns null when the query gives no cursor or no rows. The cursor is
        /// closed on both paths.
        /// </summary>
        public static string GetRealPathFromURI(Activity act, Android.Net.Uri contentUri)
        {
            string[] proj = { MediaStore.MediaColumns.Data };
            ICursor cursor = act.ContentResolver.Query(contentUri, proj, null, null, null);
            if (cursor != null && cursor.Count > 0)
            {
                cursor.MoveToFirst();
                int columnIndex = cursor.GetColumnIndex(MediaStore.MediaColumns.Data);
                string path = cursor.GetString(columnIndex);
                cursor.Close();
                return path;
            }
            cursor?.Close();
            return null;
        }

        /// <summary>
        /// A null or empty title or message is left out of the dialog. Because the dialog cannot be
        /// cancelled, only the "ok" button closes it.
        /// </summary>
        public static void ShowAlert(Context context, string title, string message = "")
        {
            var alert = new AlertDialog.Builder(context);

            if (!string.IsNullOrEmpty(title))
            {
                alert.SetTitle(title);
            }

            if (!string.IsNullOrEmpty(message))
            {
                alert.SetMessage(message);
            }

            alert.SetCancelable(false);
            
            alert.SetPositiveButton("ok", (sender, args) =>
            {
                alert.Dispose();
            });

            alert.Show();
        }

        /// <summary>
        /// Shuffles the list in place by walking down from the end and swapping each slot with a
        /// random index at or below it. For three items, the first pass swaps index 2 with any
        /// index from 0 to 2, and the next swaps index 1 with 0 or 1. Because k is already below n,
        /// the modulo leaves it unchanged. A list of zero or one items is left as it is.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            Random rnd = new Random();
            while (n > 1)
            {
                int k = (rnd.Next(0, n) % n);
                n--;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

		/// <summary>
		/// The product is truncated rather than rounded: 10 dp at a density of 2.625 gives 26.25,
		/// which becomes 26 px.
		/// </summary>
		public static int DpToPx(int dp)
		{
            return (int)(dp * Application.Context.Resources.DisplayMetrics.Density);
		}

		/// <summary>
		/// Divides by the density and truncates, so the result can fall below the dp value that
		/// produced px.
		/// </summary>
		public static int PxToDp(int px)
		{
            return (int)(px / Application.Context.Resources.DisplayMetrics.Density);
		}

        /// <summary>
        /// Both screen-size helpers read the default display's size into a Point; this one returns
        /// Y and GetScreenWidth returns X.
        /// </summary>
        public static int GetScreenHeight(Activity context)
        {
            var display = context.WindowManager.DefaultDisplay;
            var size = new Point();
            display.GetSize(size);
            return size.Y;
        }

        public static int GetScreenWidth(Activity context)
        {
            var display = context.WindowManager.DefaultDisplay;
            var size = new Point();
            display.GetSize(size);
            return size.X;
        }

        public static void Log(string text)
		{
            Debug.Write(text);
		}

        /// <summary>
        /// Loads the three Roboto weights from the app assets on every call and keys them "bold",
        /// "medium" and "regular". Callers get a new dictionary and new Typeface objects each time.
        /// </summary>
        public static Dictionary<string, Typeface> GetFonts(Context context)
        {
            Dictionary<string, Typeface> fonts = new Dictionary<string, Typeface>();

            Typeface bold = Typeface.CreateFromAsset(context.Assets, "Roboto-Bold.ttf");
            Typeface medium = Typeface.CreateFromAsset(context.Assets, "Roboto-Medium.ttf");
            Typeface regular = Typeface.CreateFromAsset(context.Assets, "Roboto-Regular.ttf");

            fonts.Add("bold", bold);
            fonts.Add("medium", medium);
            fonts.Add("regular", regular);

            return fonts;
        }

        public static string AppIdentifier()
        {
            return Application.Context.PackageName;
        }

        /// <summary>
        /// Returns the installed version name of this package, or "not available" when the package
        /// lookup throws NameNotFoundException.
        /// </summary>
        public static string GetAppVersionName(Activity activity)
        {
            Context context = activity.ApplicationContext;
            PackageManager manager = context.PackageManager;
            string packageName = context.PackageName;

            string versionName = "not available";
            try
            {
                versionName = manager.GetPackageInfo(packageName, 0).VersionName;
            }
            catch (PackageManager.NameNotFoundException e)
            {
                System.Console.WriteLine(e);
            }
            return versionName;
        }

        /// <summary>
        /// Builds one line of label and value pairs from the Build fields, for logging or
        /// reporting.
        /// </summary>
        public static string GetDeviceData()
        {
            string codeName = Build.VERSION.Codename;
            string release = Build.VERSION.Release;
            string device = Build.Device;
            string model = Build.Model;
            string product = Build.Product;
            string brand = Build.Brand;
            string display = Build.Display;

            return "codename : "+codeName+" release : "+release+" device : "+device+" model : "+model+" product : "+product+" brand : "+brand+" display : "+display;
        }

        /// <summary>
        /// Returns false at once when there is no Wi-Fi or mobile connection. Otherwise it tries
        /// the hosts one after another on port 80 and stops at the first failure. Each attempt can
        /// block for up to two seconds, so three unreachable hosts could take about six seconds. An
        /// empty array returns true whenever a network is up.
        /// </summary>
        public static bool CheckIfHostsReachable(string[] hosts)
        {
            if (!IsNetworkAvailable())
            {
                return false;
            }

            foreach (string host in hosts)
            {
                if (!CheckHost(host))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only an active network of the Wi-Fi or mobile type counts. Any other type, or no active
        /// network at all, gives false.
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            bool status = false;
            NetworkInfo netInfo = ((ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            if (netInfo != null)
            {
                status |= (netInfo.Type == ConnectivityType.Wifi);
                status |= (netInfo.Type == ConnectivityType.Mobile);
            }
            System.Console.WriteLine("### NETWORK : "+status);
            return status;
        }

        /// <summary>
        /// Opens a plain TCP connection with a 2000 millisecond timeout and then closes it. Any
        /// exception, whether from name lookup, refusal or timeout, is logged and reported as
        /// false.
        /// </summary>
        public static bool CheckHost(string host, int port = 80)
        {
            try
            {
                Java.Net.SocketAddress socketAddress = new Java.Net.InetSocketAddress(host, port);
                Java.Net.Socket sock = new Java.Net.Socket();
                sock.Connect(socketAddress, 2000); // milliseconds.
                sock.Close();
                return true;
            }
            catch (System.Exception ex)
            {
                Log(ex.Message);
                return false;
            }
        }

        public static bool CheckIfHostsReachable(string host)
        {
            return CheckIfHostsReachable(new string[] { host });
        }

        /// <summary>
        /// Commit writes the value synchronously before the log line. Each value is stored as a
        /// string under its key and replaces any earlier value.
        /// </summary>
        public static void SaveSetting(string key, string value)
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences(AppConstants.PREFSKEY, FileCreationMode.Private).Edit();
            editor.PutString(key, value);
            editor.Commit();
            Log("save : " + key + " value : " + value);
        }

        /// <summary>
        /// Returns defaultValue when the key has never been saved.
        /// </summary>
        public static string LoadSetting(string key, string defaultValue)
        {
            var preferences = Application.Context.GetSharedPreferences(AppConstants.PREFSKEY, FileCreationMode.Private);
            string value = preferences.GetString(key, defaultValue);
            Log("load : " + key + " value : " + value);
            return value;
        }

        /// <summary>
        /// Reads the whole file into one buffer sized by the file's length cast to int, then
        /// encodes it. Base64 grows the data by about a third, so a 3 MB video becomes a string of
        /// about 4 MB. An IOException gives an empty string.
        /// </summary>
        public static string ConvertVideoToBase64String(Java.IO.File file)
        {
            var buffSize = (int)file.Length();
            byte[] buff = new byte[buffSize];

            string base64 = "";

            try
            {
                FileInputStream inputStream = new FileInputStream(file);
                inputStream.Read(buff);
                base64 = System.Convert.ToBase64String(buff);
                inputStream.Close();
            }
            catch (IOException e)
            {
                System.Console.WriteLine(e);
                base64 = "";
            }

            System.Console.WriteLine(base64.Length);
            return base64;
        }

        /// <summary>
        /// Decodes a downsampled copy of the image and turns it upright from the EXIF orientation
        /// tag: 6 rotates by 90 degrees, 8 by 270 and 3 by 180, and any other value leaves it as it
        /// is. The result is compressed to JPEG at quality 80 and Base64-encoded. It returns an
        /// empty string when the file cannot be decoded or compression throws.
        /// </summary>
        public static string ConvertImageToBase64String(Java.IO.File file, int width, int height)
        {
            string base64 = "";
            ExifInterface exif = new ExifInterface(file.Path);
            Bitmap image;
            using (image = LoadAndResizeBitmap(file.Path, width, height))
            {
                if (image != null)
                {
                    System.Console.WriteLine("exif " + exif.GetAttribute("Orientation"));

                    if ("6".Equals(exif.GetAttribute("Orientation")))
                    {
                        image = RotateBitmap(image, 90);
                    }
                    else if ("8".Equals(exif.GetAttribute("Orientation")))
                    {
                        image = RotateBitmap(image, 270);
                    }
                    else if ("3".Equals(exif.GetAttribute("Orientation")))
                    {
                        image = RotateBitmap(image, 180);
                    }

                    System.Console.WriteLine("SAVE & RESIZE COMPLETE : " + image.Width + "x" + image.Height);

                    try
                    {
                        using (var ms = new System.IO.MemoryStream())
                        {
                            image.Compress(Bitmap.CompressFormat.Jpeg, 80, ms);
                            base64 = System.Convert.ToBase64String(ms.ToArray());
                        }
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(e);
                        base64 = "";
                    }
                }
            }
            return base64;
        }

        /// <summary>
        /// Rotates the bitmap about its own origin with filtering on and returns a new bitmap. A 90
        /// or 270 degree turn swaps the sides, so 800x600 becomes 600x800.
        /// </summary>
        public static Bitmap RotateBitmap(Bitmap bitmap, int degree)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;

            Matrix mtx = new Matrix();
            mtx.PostRotate(degree);

            return Bitmap.CreateBitmap(bitmap, 0, 0, w, h, mtx, true);
        }

        /// <summary>
        /// The first decode reads only the size, with no pixels. The sample size comes from the
        /// height ratio and is then replaced by the width ratio when the width is still too large.
        /// For a 4000x3000 file and a 1000x1000 request, the height gives round(3) = 3. Then 4000/3
        /// is greater than 1000, so the width gives round(4) = 4, and the image decodes at about
        /// 1000x750. BitmapFactory rounds sample sizes down to a power of two. When the file cannot
        /// be decoded, the second decode returns null.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string fileName, int requestedWidth, int requestedHeight)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > requestedHeight)
            {
                inSampleSize = (int)Math.Round((float)outHeight / (float)requestedHeight);
            }
            if (outWidth / inSampleSize > requestedWidth)
            {
                inSampleSize = (int)Math.Round((float)outWidth / (float)requestedWidth);
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile(fileName, options);
        }
    }
}
