// Stand-in for Android.Webkit: a WebView that keeps its settings, client and the HTML it was given; nothing is rendered.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public CacheModes CacheMode { get; set; }

        public void SetLayoutAlgorithm(LayoutAlgorithm l) { }
        public void SetRenderPriority(RenderPriority priority) { }

        public enum LayoutAlgorithm
        {
            Normal = 0,
            SingleColumn = 1
        }

        public enum RenderPriority
        {
            Normal = 0,
            High = 1
        }
    }

    internal class HeadlessWebSettings : WebSettings
    {
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }

        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new HeadlessWebSettings();

        public WebViewClient WebViewClient { get; private set; }

        /// <summary>The HTML last passed to LoadDataWithBaseURL.</summary>
        public string Html { get; private set; }

        /// <summary>The URL last passed to LoadUrl.</summary>
        public string Url { get; private set; }

        /// <summary>Keeps the HTML; the client's OnPageFinished follows on the UI thread.</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
            Android.Host.Device.Post(() => WebViewClient?.OnPageFinished(this, baseUrl ?? "about:blank"));
        }

        /// <summary>
        /// Only the URL is recorded. Nothing loads and the client is never called back, unlike
        /// Android, which loads the page and raises OnPageFinished.
        /// </summary>
        public void LoadUrl(string url) { Url = url; }

        public void SetInitialScale(int scaleInPercent) { }

        public void SetWebViewClient(WebViewClient client) { WebViewClient = client; }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these seven extensions are known, so any other gives null here, where Android's
        /// fuller table may return a type.
        /// </summary>
        private static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" },
            { "mp4", "video/mp4" }, { "3gp", "video/3gpp" }, { "mov", "video/quicktime" }
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public static string GetFileExtensionFromUrl(string url)
        {
            var name = url.Split('?', '#')[0];
            name = name.Substring(name.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }

        public string GetMimeTypeFromExtension(string extension)
        {
            return extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
        }
    }
}
