/*
 * Shows the sponsor banner between the splash screen and the main screen. It renders the HTML
 * passed in the "banner" extra in a WebView and opens MainActivity on the close button, on Back,
 * or after five seconds, whichever comes first.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using SybeDex.Droid.Screens.Base;
using Android.Content;
using SybeDex.BL;
using System;
using Square.Picasso;
using Android.Graphics;
using Android.Views;
using Android.Content.PM;
using System.Reactive.Linq;
using Android.Webkit;
using System.Threading;
using Android.Widget;

namespace SybeDex.Droid.Screens.Splash
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashBannerScreen : BaseActivity
    {
        private TextView button;
        private Thread waitThread;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SplashScreen_Banner);

            var bannerHtml = Intent.GetStringExtra("banner");
            button = FindViewById<TextView>(Resource.Id.button);
            // Color.ParseColor throws on an invalid colour, so App.Color must already hold a value
            // such as "#1A2B3C".
            button.SetBackgroundColor(Color.ParseColor(App.Color));
            button.SetTypeface(App.Bold, TypefaceStyle.Normal);
            button.Text = "sluiten".ToUpper();
            button.Click += nextPage;

            var webView = FindViewById(Resource.Id.webView) as WebView;
            webView.SetWebViewClient(new BrowserWebViewClient());
            webView.Settings.JavaScriptEnabled = true;
            // All-zero ARGB makes the WebView transparent so the layout behind it shows through.
            webView.SetBackgroundColor(new Color(0, 0, 0, 0));
            webView.SetLayerType(Android.Views.LayerType.Software, null);
            webView.Settings.CacheMode = CacheModes.NoCache;
            // An initial scale of 1 together with overview mode and a wide viewport zooms out so
            // the full page width fits on screen.
            webView.SetInitialScale(1);
            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.UseWideViewPort = true;
            webView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
            webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

            if (!string.IsNullOrEmpty(bannerHtml))
            {
                // Banner markup sized for a fixed width of 320 is stretched to fill the view:
                // "width='320'" becomes "width='100%' height='100%'", and the rest of the markup
                // is untouched.
                bannerHtml = bannerHtml.Replace("width='320'", "width='100%' height='100%'");
                webView.LoadDataWithBaseURL(null, bannerHtml, "text/html", "utf-8", null);
            }

            // The timer opens the main screen on the UI thread after 5000 ms, unless the screen was
            // closed first (Finish sets IsFinishing).
            waitThread = new Thread(new ThreadStart(() => 
            {
                Thread.Sleep(5000);
                RunOnUiThread(() => { if (!IsFinishing) loadMainScreen(); });
            }));
            waitThread.Start();
        }

        /// <summary>
        /// Navigating finishes this screen, so the timer skips its own navigation and the main
        /// screen is not opened a second time when the 5 seconds end.
        /// </summary>
        public override void OnBackPressed()
        {
            loadMainScreen();
        }

        /// <summary>
        /// Click handler for the close button.
        /// </summary>
        private void nextPage(object sender, EventArgs e)
        {
            loadMainScreen();
        }

        private void loadMainScreen()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
            Finish();
        }
    }
}
