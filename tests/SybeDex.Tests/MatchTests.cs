/*
 * Drives the match detail screen through the test host. Each test starts the main activity, opens
 * the screen with a match id, a team id and a competition id as intent extras, and waits for the
 * page pager to get an adapter. The helpers read the thumbnails, press share and capture the send
 * intent it starts, or press the add-media button and pick an item in the options dialog.
 * Location, map markers, started intents and permissions are held on shared static objects, so a
 * test sets or clears them before the screen reads them. Most tests end by asserting that
 * Device.Errors is empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Host;
using Android.Locations;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Match;
using Xunit;
using Id = SybeDex.Resource.Id;

namespace SybeDex.Tests
{
    /// <summary>Jobs 9 and 10: the match screen, its tabs, sharing and the upload of a photo or video.</summary>
    public class MatchTests
    {
        /// <summary>Opens the match screen from the running app as a tapped match does, and waits for its tabs.</summary>
        private static View Open(Activity from, string matchId, string clubTeamId, string compId)
        {
            // The screen reads these three extras to pick its match; the unknown-match test below
            // builds the same intent by hand.
            Device.Run(() => from.StartActivity(new Intent(from, typeof(MatchDetailScreen)).PutExtra("matchId", matchId).PutExtra("clubTeamId", clubTeamId).PutExtra("compId", compId)));
            var root = Device.ContentView(AppHost.WaitFor<MatchDetailScreen>());
            // A non-null pager adapter counts as loaded. The unknown-match test relies on the
            // adapter staying null instead.
            Assert.True(Device.WaitFor(() => AppHost.Find<ViewPager>(root, Id.pageViewPager).Adapter != null, 30000), "match not loaded");
            return root;
        }

        /// <summary>The image addresses of the visible media thumbnails.</summary>
        private static string[] Thumbs(View root)
        {
            // An image without a source becomes an empty string, so the EndsWith checks on the
            // result never get a null.
            return Device.Run(() => AppHost.Walk(root).Where(v => v.Id == Id.thumbImage).Select(v => ((ImageView)v).ImageSource ?? "").ToArray());
        }

        private static string Shared(View root)
        {
            // The started intents are cleared first, so only what this click starts is left.
            // SingleOrDefault then gives null when no intent was started and throws when more than
            // one was.
            Device.Run(() => { Device.StartedIntents.Clear(); AppHost.Find<View>(root, Id.pageShareBtn).PerformClick(); });
            var share = Device.StartedIntents.SingleOrDefault();
            Assert.Equal(Intent.ActionSend, share?.Action);
            return share.GetStringExtra(Intent.ExtraText);
        }

        private static void AddMedia(View root)
        {
            Device.Run(() => AppHost.Find<Button>(root, Id.mediaAddButton).PerformClick());
            // Item 1 of the media-options dialog is the choice the photo tests use; the video test
            // picks item 3 instead.
            AppHost.WaitDialog().Click(1);
        }

        [Fact]
        public void MatchShowsScoreDetailsLocationMediaAndSharesTheResult()
        {
            var main = AppHost.StartMain();
            Network.Location = new Location("gps") { Latitude = 52.0, Longitude = 5.0 };
            // The markers are cleared so that the Single and Empty checks below see only the
            // markers this screen adds.
            Device.Run(() => GoogleMap.Markers.Clear());
            var root = Open(main, "M1001", "T100", "C1");
            var distance = AppHost.Find<TextView>(root, Id.mapDistance);
            // The distance text and three thumbnails must both appear before the text checks run.
            // On failure, the message shows the distance text that was actually reached.
            Assert.True(Device.WaitFor(() => distance.Text == "13.1 km / 15 min" && Thumbs(root).Length == 3, 30000), distance.Text);
            var texts = AppHost.Texts(root);
            foreach (var text in new[] { "2-1", "MY CLUB 1", "ROOD-WIT '58 1", "DETAILS", "LOCATIE", "MEDIA", "SCHEIDSRECHTER\nP. JANSEN", "KLEEDKAMER UIT\n3", "Sportpark De Wei\nSportlaan 1\n1234 AB Voorbeeld" })
                Assert.Contains(text, texts);
            var marker = Device.Run(() => GoogleMap.Markers.Single());
            // Title and coordinates are compared as one tuple, so a mismatch in any of them fails
            // with all three shown.
            Assert.Equal(("Sportpark De Wei", 52.0907, 5.1214), (marker.Title, marker.Position.Latitude, marker.Position.Longitude));
            Assert.Contains(Thumbs(root), url => url.EndsWith("foto1_105x80.png"));
            // A played match shares its result, which starts with the score. The unplayed match in
            // the next test shares its programme line instead.
            Assert.StartsWith("Uitslag 2-1 (", Shared(root));
            // Pages made anew by a data-set change: choosing the map tab reloads the page shown, not the one it replaced.
            var pager = AppHost.Find<ViewPager>(root, Id.pageViewPager);
            // With the location cleared, the rebuilt map page has no distance to show; the empty
            // text proves that the page was made anew.
            Network.Location = null;
            Device.Run(() => pager.Adapter.NotifyDataSetChanged());
            Device.WaitIdle();
            Assert.True(string.IsNullOrEmpty(AppHost.Find<TextView>(root, Id.mapDistance).Text));
            Network.Location = new Location("gps") { Latitude = 52.0, Longitude = 5.0 };
            // The location is restored before the tab switch, so only a reload of the current page
            // can bring the distance back.
            Device.Run(() => pager.CurrentItem = 1);
            Assert.True(Device.WaitFor(() => AppHost.Find<TextView>(root, Id.mapDistance).Text == "13.1 km / 15 min", 30000), "map tab not reloaded");
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void MatchWithoutLocationHidesTheMapAndSharesTheProgramme_UnknownMatchShowsNothing()
        {
            var main = AppHost.StartMain();
            Network.Location = new Location("gps") { Latitude = 52.0, Longitude = 5.0 };
            Device.Run(() => GoogleMap.Markers.Clear());
            var root = Open(main, "M2002", "T101", "C3");
            Device.WaitIdle();
            // This match has no location, so the map view is gone, no distance is shown and no
            // marker is added, even though a device location is set.
            Assert.Equal(ViewStates.Gone, Device.Run(() => AppHost.Find<MapView>(root, Id.mapView).Visibility));
            Assert.True(string.IsNullOrEmpty(AppHost.Find<TextView>(root, Id.mapDistance).Text));
            Assert.Empty(GoogleMap.Markers);
            Assert.EndsWith(": FC Dorp JO17-1 - My Club JO17-1", Shared(root));

            Device.Back();
            AppHost.WaitFor<MainActivity>();
            // M9999 is a match id that the served data does not hold.
            Device.Run(() => main.StartActivity(new Intent(main, typeof(MatchDetailScreen)).PutExtra("matchId", "M9999").PutExtra("clubTeamId", "T100").PutExtra("compId", "C1")));
            root = Device.ContentView(AppHost.WaitFor<MatchDetailScreen>());
            // A fixed wait is used instead of WaitFor, because the expected state (no adapter) is
            // also the state before any loading.
            System.Threading.Thread.Sleep(2000);
            Assert.Null(Device.Run(() => AppHost.Find<ViewPager>(root, Id.pageViewPager).Adapter));
            Device.Run(() => { Device.StartedIntents.Clear(); AppHost.Find<View>(root, Id.pageShareBtn).PerformClick(); });
            // Share starts nothing when no match was loaded.
            Assert.Empty(Device.StartedIntents);
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void PickedPhotoIsUploadedAndShownInTheMatchMedia()
        {
            var main = AppHost.StartMain();
            var root = Open(main, "M1004", "T100", "C1");
            var path = Path.Combine(AppHost.Home, "upload.png");
            // The bytes written to upload.png serve as the picked photo.
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            AddMedia(root);
            // Picking option 1 starts a chooser intent, and its result is then delivered by hand
            // as the picker's reply.
            Assert.Equal("android.intent.action.CHOOSER", Device.Run(() => Device.StartedIntents.Single().Action));
            Device.DeliverResult(Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path))));
            var confirm = AppHost.WaitDialog();
            Assert.Equal("Uploaden", confirm.PositiveText);
            // Click(-1) presses the dialog's positive button, the one whose label is asserted just
            // above; Click(-2) further down presses the negative one.
            confirm.Click(-1);

            using (var http = new HttpClient())
                Assert.True(Device.WaitFor(() => http.GetStringAsync(AppHost.Url + "media?club=my-club").Result.Contains("My Club 1 - VV Voorbeeld 1"), 20000), "not stored");
            System.Threading.Thread.Sleep(300);
            Device.Back();
            AppHost.WaitFor<MainActivity>();
            // The screen is reopened so that the media list is fetched again and the upload can
            // appear among the thumbnails.
            root = Open(main, "M1004", "T100", "C1");
            // The uploaded photo is listed under a name that ends with the match id and .jpg.
            Assert.True(Device.WaitFor(() => Thumbs(root).Any(url => url.EndsWith("-M1004.jpg")), 30000), "upload not listed");

            // A picked video is stored as it is.
            var video = Path.Combine(AppHost.Home, "upload.mp4");
            // These bytes serve as the picked video's content and are compared byte for byte with
            // the stored copy below.
            File.WriteAllBytes(video, new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
            Device.Run(() => AppHost.Find<Button>(root, Id.mediaAddButton).PerformClick());
            AppHost.WaitDialog().Click(3);
            Device.DeliverResult(Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(video))));
            AppHost.WaitDialog().Click(-1);
            using (var http = new HttpClient())
            {
                var stored = "";
                // The regex pulls the stored file's relative path out of the listing. The
                // assignment inside the lambda keeps that path for the download, and an empty
                // match means the file is not stored yet.
                Assert.True(Device.WaitFor(() => (stored = Regex.Match(http.GetStringAsync(AppHost.Url + "media?club=my-club").Result, "files/[^\"]*-M1004\\.mp4").Value) != "", 20000), "video not stored");
                // Downloading that path must give back exactly the bytes that were written.
                Assert.Equal(File.ReadAllBytes(video), http.GetByteArrayAsync(AppHost.Url + stored).Result);
            }
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void CancelInTheMediaOptionsPicksNothing_FileFromDownloadsReachesTheUploadDialog()
        {
            var main = AppHost.StartMain();
            var root = Open(main, "M1004", "T100", "C1");
            Device.Run(() => AppHost.Find<Button>(root, Id.mediaAddButton).PerformClick());
            // -2 is the negative button of the media-options dialog, so no picker intent may be
            // started.
            AppHost.WaitDialog().Click(-2);
            Device.WaitIdle();
            Assert.Empty(Device.StartedIntents);

            var path = Path.Combine(AppHost.Home, "download.png");
            File.WriteAllBytes(path, new byte[] { 1 });
            AddMedia(root);
            // The picked item is a Downloads provider URI whose id is raw: (%3A is the escaped
            // colon) followed by the escaped file path. The upload dialog must still appear within
            // 5000 ms for this form of URI.
            Device.DeliverResult(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("content://com.android.providers.downloads.documents/document/raw%3A" + Uri.EscapeDataString(path))));
            Assert.Equal("Uploaden", AppHost.WaitDialog(5000).PositiveText);
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void DeniedLibraryPermissionShowsTheAppsMessageAndUploadsNothing()
        {
            var main = AppHost.StartMain();
            // Read access to storage is denied before the screen opens, so pressing add media must
            // show the app's own message instead of starting a picker.
            Device.Permissions[Android.Manifest.Permission.ReadExternalStorage] = Permission.Denied;
            var root = Open(main, "M1001", "T100", "C1");
            AddMedia(root);
            var message = AppHost.WaitDialog();
            Assert.Equal("Media", message.Title);
            Assert.Contains("machtigingen Opslag", message.Message);
            Assert.Empty(Device.StartedIntents);
        }
    }
}
