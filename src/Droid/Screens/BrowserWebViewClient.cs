using Android.Content;
using Android.Views;
using Android.Webkit;

namespace SybeDex.Droid.Screens
{
    /// <summary>
    /// Opens every link tapped in the WebView in the external browser instead of inside the view,
    /// and hides the Loader, when one is given, once the page has loaded.
    /// </summary>
    public class BrowserWebViewClient : WebViewClient
    {
        public View Loader { get; set; }

        public override void OnPageFinished(WebView view, string url)
        {
            if (Loader != null)
                Loader.Visibility = ViewStates.Gone;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            view.Context.StartActivity(intent);
            return true;
        }
    }
}
