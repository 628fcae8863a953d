namespace SybeDex.Droid.Screens
{
    /// <summary>
    /// Client of the favourites banner: as with BrowserWebViewClient, a tapped advert opens in the
    /// external browser.
    /// </summary>
    public class BannerWebViewClient : BrowserWebViewClient
    {
    }
}
