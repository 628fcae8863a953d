/*
 * Shows an HTML string, taken from the "html" argument, in a WebView under the configured logo. A
 * loader is shown at creation and handed to the WebView client; this fragment never hides the
 * loader itself.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Square.Picasso;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Base;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex.Droid.Screens.Fragments
{
    public class HtmlFragment : Fragment
    {
        View view;
        CircleProgressBar loader;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Fragment_Html, container, false);

            var html = Arguments.GetString("html");

            var logo = view.FindViewById<ImageView>(Resource.Id.menu_logo_image);
            if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(view.Context)
                    .Load(AppData.Config.Logo)
                    .Into(logo);
            }


            // LOADER
            loader = view.FindViewById<CircleProgressBar>(Resource.Id.home_loader);
            loader.SetColorSchemeColors(
				Color.ParseColor(App.Color),
                AppUtils.GetColor(Resource.Color.calrezo_yellow), 
                AppUtils.GetColor(Resource.Color.calrezo_blue), 
                AppUtils.GetColor(Resource.Color.mlpb_progress_stop_color), 
                AppUtils.GetColor(Resource.Color.mlpb_progress_color)
            );
            loader.Visibility = ViewStates.Visible;

            var webview = view.FindViewById(Resource.Id.webview) as WebView;

            // The loader is passed to BrowserWebViewClient through its Loader property.
            webview.SetWebViewClient(new BrowserWebViewClient { Loader = loader });
            webview.Settings.JavaScriptEnabled = true;

            // Alpha 0 makes the WebView background transparent, so the layout behind it shows
            // through.
            webview.SetBackgroundColor(new Color(0, 0, 0, 0));
            webview.SetLayerType(Android.Views.LayerType.Software, null);

            // NoCache makes the WebView load any resources the HTML refers to from the network
            // each time.
            webview.Settings.CacheMode = CacheModes.NoCache;
            webview.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

            // With a null base URL, relative links in the HTML have no site to resolve against.
            webview.LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);

            return view;
        }
    }
}
