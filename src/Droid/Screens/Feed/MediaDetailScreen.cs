using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SybeDex.Droid.Common;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;

namespace SybeDex.Droid.Screens.Feed
{
    /// <summary>
    /// Shows the photo or video whose full URL comes in the "url" extra. A YouTube link or a URL with a
    /// video MIME type is played in a WebView; any other URL is loaded as a photo.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MediaDetailScreen : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MediaDetail);

            var url = Intent.GetStringExtra("url");
            var image = FindViewById<ImageView>(Resource.Id.image);
            var webview = FindViewById(Resource.Id.webview) as WebView;

            if (Utils.YoutubeVideoRegex.IsMatch(url) || (FileUtils.GetMimeType(Android.Net.Uri.Parse(url)) ?? "").StartsWith("video/"))
            {
                image.Visibility = ViewStates.Gone;
                webview.Settings.JavaScriptEnabled = true;
                webview.LoadUrl(url);
            }
            else
            {
                webview.Visibility = ViewStates.Gone;
                Picasso.With(this).Load(url).Fit().CenterInside().Into(image);
            }
        }
    }
}
