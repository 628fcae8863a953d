using System.Linq;
using Android.Content;
using Android.Host;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Feed;
using SybeDex.Droid.Screens.Match;
using SybeDex.Droid.Screens.Teams;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>Jobs 5-8: the main screen's menu, home, the news feed with its filter, photos and videos.</summary>
    public class MainTests
    {
        /// <summary>
        /// Every Find and Walk starts from this content view of the activity.
        /// </summary>
        private static View Root(Android.App.Activity activity) { return Device.ContentView(activity); }

        /// <summary>Taps the menu row of the given screen type and waits until the screen settles.</summary>
        private static void Open(MainActivity main, ScreenType type)
        {
            var list = AppHost.Find<ListView>(Root(main), Resource.Id.menuList);
            Device.Run(() =>
            {
                var adapter = (MenuAdapter)list.Adapter;
                // Takes the first row of that type without an Action; First throws when the menu
                // has none.
                var row = Enumerable.Range(0, adapter.Count).First(i => adapter[i].Type == type && adapter[i].Action == null);
                // Uses the row index as the child index, which only works while that row is on
                // screen.
                list.PerformItemClick(list.GetChildAt(row), row, row);
            });
            // The screen opens asynchronously, so the caller inspects it only once the device is
            // idle.
            Device.WaitIdle(1000, 20000);
        }

        private static ListView FeedList(MainActivity main)
        {
            var list = AppHost.Find<ListView>(Root(main), Resource.Id.FeedList);
            // The feed fills after its data arrives, so the caller gets the list only once it has
            // rows.
            Assert.True(Device.WaitFor(() => list.Adapter != null && list.Adapter.Count > 0, 20000), "no feed rows");
            return list;
        }

        [Fact]
        public void MenuOpensEachScreenType()
        {
            var main = AppHost.StartMain();
            Open(main, ScreenType.PAGINAOVERZICHT);
            var pages = AppHost.Find<ListView>(Root(main), Resource.Id.pageList);
            Assert.Equal(3, Device.Run(() => pages.Adapter.Count));
            Device.Run(() => pages.PerformItemClick(pages.GetChildAt(0), 0, 0));
            Device.WaitIdle();
            // Tapping the first page shows its HTML in the web view of the main screen.
            Assert.Contains("Voorzitter", Device.Run(() => ((WebView)Root(main).FindViewById(Resource.Id.webview)).Html));

            Open(main, ScreenType.HTMLPAGINA);
            Assert.Contains("Sportpark", Device.Run(() => ((WebView)Root(main).FindViewById(Resource.Id.webview)).Html));
            // The loader is hidden once the HTML page has loaded.
            Assert.Equal(ViewStates.Gone, Device.Run(() => Root(main).FindViewById(Resource.Id.home_loader).Visibility));

            Open(main, ScreenType.MEDIA);
            Assert.True(FeedList(main).Adapter.Count > 0);

            Open(main, ScreenType.DELEN);
            var share = Device.StartedIntents.Last();
            // Sharing starts a chooser whose wrapped intent is ActionSend.
            Assert.Equal(Intent.ActionSend, ((Intent)share.GetParcelableExtra(Intent.ExtraIntent)).Action);

            Open(main, ScreenType.MELDPROBLEEM);
            var mail = (Intent)Device.StartedIntents.Last().GetParcelableExtra(Intent.ExtraIntent);
            // The problem report mail carries the app version in its text.
            Assert.Contains("versie", mail.GetStringExtra(Intent.ExtraText));

            Open(main, ScreenType.TEAMS);
            AppHost.WaitFor<TeamsScreen>();
        }

        [Fact]
        public void HomeShowsScoreCardsAndNewsAndOpensThem()
        {
            var main = AppHost.StartMain();
            var cards = AppHost.Find<ViewPager>(Root(main), Resource.Id.offerpager);
            Assert.True(Device.WaitFor(() => cards.Adapter != null && cards.Adapter.Count > 0, 20000), "no score cards");
            var list = FeedList(main);
            Device.Run(() => AppHost.Find<Android.Support.V4.Widget.SwipeRefreshLayout>(Root(main), Resource.Id.feed_swipe_refresh_layout).PerformRefresh());
            // The list is fetched again and waited on after the refresh, so rows are read only
            // once they are back.
            list = FeedList(main);
            Device.Run(() =>
            {
                var adapter = (FeedAdapter)list.Adapter;
                var row = Enumerable.Range(0, adapter.Count).First(i => adapter[i].Type == NewsItemType.Rss);
                list.PerformItemClick(list.GetChildAt(row), row, row);
            });
            var detail = AppHost.WaitFor<FeedDetailScreen>();
            // The detail web view received HTML markup.
            Assert.Contains("<", Device.Run(() => ((WebView)Root(detail).FindViewById(Resource.Id.webview)).Html));
            Device.Back();
            AppHost.WaitFor<MainActivity>();
            // A clickable score card is a LinearLayout with a Tag, and it opens the match detail.
            Device.Run(() => AppHost.Walk(cards).First(v => v.Tag != null && v is LinearLayout).PerformClick());
            AppHost.WaitFor<MatchDetailScreen>();
        }

        [Fact]
        public void FeedFilterShowsOnlyThatTypeAndOpensTheTappedItem()
        {
            var main = AppHost.StartMain();
            Open(main, ScreenType.FEED);
            var list = FeedList(main);
            var spinner = AppHost.Find<Spinner>(Root(main), Resource.Id.filterSpinner);
            Device.Run(() =>
            {
                var filters = (DropDownFilterAdapter)spinner.Adapter;
                // Selects the spinner entry whose filter type is RSS.
                spinner.SetSelection(Enumerable.Range(0, filters.Count).First(i => filters[i].Type == NewsItemType.Rss));
            });
            Device.WaitIdle();
            Device.Run(() =>
            {
                var adapter = (FeedAdapter)list.Adapter;
                Assert.All(Enumerable.Range(0, adapter.Count), i => Assert.Equal(NewsItemType.Rss, adapter[i].Type));
                list.PerformItemClick(list.GetChildAt(0), 0, 0);
            });
            var detail = AppHost.WaitFor<FeedDetailScreen>();
            // The detail screen is told the item type through the "type" extra.
            Assert.Equal("Rss", Device.Run(() => detail.Intent.GetStringExtra("type")));
        }

        [Fact]
        public void MediaThumbnailOpensTheMediaDetail()
        {
            var main = AppHost.StartMain();
            Open(main, ScreenType.MEDIA);
            var list = FeedList(main);
            // A photo opens in the image view, a video file in the web view.
            foreach (var video in new[] { false, true })
            {
                // Thumbnails are LinearLayouts tagged with an http URL; an .mp4 URL marks a video,
                // so the first pass picks a photo and the second a video.
                var thumb = Device.Run(() => AppHost.Walk(list).First(v => v is LinearLayout && v.Tag != null && v.Tag.ToString().StartsWith("http") && v.Tag.ToString().EndsWith(".mp4") == video));
                var url = Device.Run(() => thumb.Tag.ToString());
                Device.Run(() => thumb.PerformClick());
                var detail = AppHost.WaitFor<MediaDetailScreen>();
                var web = AppHost.Find<WebView>(Root(detail), Resource.Id.webview);
                var image = AppHost.Find<ImageView>(Root(detail), Resource.Id.image);
                // A video loads its URL in the web view and leaves the image empty; a photo does
                // the reverse.
                Assert.Equal(video ? url : null, Device.Run(() => web.Url));
                Assert.Equal(video ? null : url, Device.Run(() => image.ImageSource));
                Device.Back();
                // Going back to the main screen lets the next pass find its thumbnail in the list
                // again.
                AppHost.WaitFor<MainActivity>();
            }
        }
    }
}
