/*
 * Starts the app from a package under the test host and checks the start path. That covers the
 * club code and table sync for a club build, club choice for the universal build, the dialog for
 * an unknown club, retry after a network or update failure, the terms screen and the splash
 * advert. Failures are produced by rewiring Network.HostMap and ApiParserDWS.BaseUrl; both are
 * shared, so the retry test restores them in finally blocks. Screens are checked by waiting for
 * activities and dialogs, and in two tests through a text dump of a fresh device run.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Conditions;
using SybeDex.Droid.Screens.Login;
using SybeDex.Droid.Screens.Splash;
using SybeDex.SAL;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>Jobs 1-4: start, club choice, terms, splash advert, and the start's error paths.</summary>
    public class StartTests
    {
        [Fact]
        public void ClubBuildStartsWithSyncedTablesAndClubConfig()
        {
            AppHost.Start(AppHost.ClubPackage);
            AppHost.WaitFor<MainActivity>(40000);
            // The club code must agree in three places: the app, the stored preference and the API
            // parser's default.
            Assert.Equal("my-club", App.ClubCode);
            Assert.Equal("my-club", AppHost.Prefs().GetString(AppConstants.CLUBCODE, ""));
            Assert.Equal("my-club", ApiParserDWS.Default.ClubCode);
            Assert.False(string.IsNullOrEmpty(AppData.Config.Clubnaam));
            // Non-empty translation and menu tables show that the sync ran.
            Assert.True(Database.CountTable<Translate>() > 0);
            Assert.True(Database.CountTable<MenuItem>() > 0);
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void UniversalBuildLetsTheUserChooseAClub()
        {
            AppHost.Start(AppHost.UniversalPackage);
            var screen = AppHost.WaitFor<ClubSelectScreen>();
            var list = AppHost.Find<ListView>(Device.ContentView(screen), Resource.Id.clubList);
            // Waits until the club list has loaded at least two entries.
            Assert.True(Device.WaitFor(() => list.Adapter != null && list.Adapter.Count >= 2, 20000));
            // A reused row of a club without a logo keeps no logo of the club before.
            var clubs = new List<DWSClub> { Device.Run(() => ((ClubSelectAdapter)list.Adapter)[0]), new DWSClub { Name = "VV Zonder Logo" } };
            // Recycle gets positions 0 and 1 of an adapter built over one loaded club and one club
            // without a logo; a single null icon is expected.
            Assert.Equal(new string[] { null }, AppHost.Images(AppHost.Recycle(new ClubSelectAdapter(screen, clubs), list, 0, 1), Resource.Id.icon));
            // The row index is searched among the visible children by text, so the click lands on
            // the club whose name contains Voorbeeld.
            var row = Device.Run(() => Enumerable.Range(0, list.ChildCount).First(i => AppHost.Texts(list.GetChildAt(i)).Contains("Voorbeeld")));
            Device.Run(() => list.PerformItemClick(list.GetChildAt(row), row, row));
            AppHost.WaitFor<MainActivity>(40000);
            Assert.Equal("vv-voorbeeld", App.ClubCode);
            Assert.Equal("vv-voorbeeld", AppHost.Prefs().GetString(AppConstants.CLUBCODE, ""));
        }

        [Fact]
        public void RejectedClubCodeLeadsToClubSelection()
        {
            AppHost.Start("nl.example.no_such_club");
            var dialog = AppHost.WaitDialog();
            // The message is the translation of the unknown-club error key.
            Assert.Equal("DWS_ERROR_CLUB_ONBEKEND".Translate(), dialog.Message);
            dialog.Click(-1);
            AppHost.WaitFor<ClubSelectScreen>();
            // The stored club code reads as the default, so the rejected code was not kept.
            Assert.Equal("", AppHost.Prefs().GetString(AppConstants.CLUBCODE, ""));
        }

        [Fact]
        public void NoConnectionOrFailedUpdateOffersRetry()
        {
            // A new device has not synced yet: its texts come from the seed database.
            var screens = AppHost.RunNewDevice("--host google.com=127.0.0.1:1", "wait 2000");
            // The screen dump lists each dialog with its buttons. A new device must show the
            // no-connection message and a retry button.
            Assert.Contains("[dialog]  - Er is geen internetverbinding.\n  buttons: positive \"Opnieuw proberen\"", screens);
            // Removing the host mapping makes this start see no connection; the address is kept so
            // it can be put back.
            Network.HostMap.Remove("google.com", out var address);
            try
            {
                AppHost.Start(AppHost.ClubPackage);
                var dialog = AppHost.WaitDialog();
                Assert.Equal("Er is geen internetverbinding.", dialog.Message);
                var baseUrl = ApiParserDWS.BaseUrl;
                // The mapping is restored while the API address points elsewhere, so the retry
                // gets past the no-connection dialog and fails on the update instead.
                ApiParserDWS.BaseUrl = "http://127.0.0.1:9/";
                Network.HostMap["google.com"] = address;
                try
                {
                    dialog.Click(-1);
                    // The retry must replace the first dialog with exactly one new dialog.
                    Assert.True(Device.WaitFor(() => Device.Dialogs.Count == 1 && Device.Dialogs[0] != dialog, 30000));
                    dialog = AppHost.WaitDialog();
                    Assert.Equal("Er ging iets mis.", dialog.Title);
                }
                finally { ApiParserDWS.BaseUrl = baseUrl; }
                // With the real API address back, retrying again reaches the main screen.
                dialog.Click(-1);
                AppHost.WaitFor<MainActivity>(40000);
            }
            finally { Network.HostMap["google.com"] = address; }
        }

        [Fact]
        public void SponsorBannerThatFailsToDownloadDoesNotStopTheStart()
        {
            // A new device downloads the sponsor banners; here every download from the service's host fails.
            AppHost.Init();
            var screens = AppHost.RunNewDevice("--host google.com=127.0.0.1:" + new System.Uri(AppHost.Url).Port + " --host 127.0.0.1=127.0.0.1:1", "wait 5000");
            // The dump must show the terms screen right after the wait, which means the start went
            // on despite the failed downloads.
            Assert.Contains("> wait 5000\n== ConditionsActivity", screens);
        }

        [Fact]
        public void FirstRunShowsTermsOnceAndAcceptingSavesIt()
        {
            AppHost.Start(AppHost.ClubPackage, termsAccepted: false);
            var terms = AppHost.WaitFor<ConditionsActivity>(40000);
            Device.Run(() => Device.ContentView(terms).FindViewById<View>(Resource.Id.button).PerformClick());
            AppHost.WaitFor<MainActivity>();
            // Accepting stores a non-empty value under the viewed-conditions key, and the terms
            // activity is no longer open.
            Assert.False(string.IsNullOrEmpty(AppHost.Prefs().GetString(AppConstants.VIEWEDCONDITIONS, "")));
            Assert.DoesNotContain(Device.Activities, a => a is ConditionsActivity);
        }

        [Fact]
        public void SplashAdvertShowsBannerAndClosesToMainScreen()
        {
            AppHost.Start(AppHost.ClubPackage);
            var banner = AppHost.WaitFor<SplashBannerScreen>(40000);
            var web = Device.Run(() => Device.ContentView(banner).FindViewById(Resource.Id.webView) as WebView);
            Assert.Contains("width='100%'", Device.Run(() => web.Html));
            // The advert HTML must have its placeholder replaced.
            Assert.DoesNotContain("INSERT_RANDOM_NUMBER_HERE", Device.Run(() => web.Html));
            Device.Back();
            AppHost.WaitFor<MainActivity>();
            // The 5 s timer must not open a second main screen, nor throw.
            System.Threading.Thread.Sleep(5500);
            Device.WaitIdle();
            // Exactly one main activity remains after the timer would have fired.
            Assert.Single(Device.Activities.OfType<MainActivity>());
            Assert.Empty(Device.Errors);
        }
    }
}
