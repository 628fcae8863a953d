using Android.Content;
using Android.Webkit;

namespace SybeDex.Droid.Screens
{
    /// <summary>
    /// Opens every link tapped in the WebView in the external browser instead of inside the view.
    /// </summary>
    public class BrowserWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            view.Context.StartActivity(intent);
            return true;
        }
    }
}
