using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Feed
{
    /// <summary>
    /// Shows one news item or tweet: the "html" extra in a WebView, under a header with the item
    /// type and the "date" extra.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FeedDetailScreen : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FeedDetail);

            FindViewById<RelativeLayout>(Resource.Id.toolbarLayout).SetBackgroundColor(Color.ParseColor(App.Color));

            // The type is a NewsItemType name such as "Rss", so the feed filter's translation
            // serves as the title.
            var title = FindViewById<TextView>(Resource.Id.toolbarTitle);
            title.Text = Extensions.Translate(("nieuws_filter_" + Intent.GetStringExtra("type")).ToLower()).ToUpper();
            title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            var date = FindViewById<TextView>(Resource.Id.dateText);
            date.Text = Intent.GetStringExtra("date");
            date.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var webview = FindViewById(Resource.Id.webview) as WebView;
            webview.SetWebViewClient(new BrowserWebViewClient());
            webview.Settings.JavaScriptEnabled = true;
            webview.LoadDataWithBaseURL(null, Intent.GetStringExtra("html"), "text/html", "utf-8", null);
        }
    }
}
