using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using SybeDex.BL;
using SybeDex.BL.Managers;
using SybeDex.DAL;
using SybeDex.DAL.Data;
using SybeDex.DL;
using SybeDex.Droid.Adapters;
using SybeDex.SAL;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>The data layer as the screens call it, against the club service stand-in.</summary>
    public class DataTests
    {
        /// <summary>Synced tables, the my-club config and fresh teams, as the splash leaves them.</summary>
        private static void Club()
        {
            AppHost.Init();
            // The bool result is not used here because Update returns false when nothing changed
            // on the server; only its effect on the tables matters.
            UpdateManager.Update("my-club").Wait();
            // Failing here makes every test that depends on the my-club config stop with a clear
            // assert.
            Assert.True(AppData.Init("my-club").Wait().Result.Result);
            // The cache is built after Init so that it is built from the my-club config that was
            // just loaded.
            AppData.CreateCache().Wait();
        }

        /// <summary>
        /// Single throws when the team lacks this competition or lists it twice, which also fails
        /// the test.
        /// </summary>
        private static Competitie Comp(string teamId, string compId)
        {
            return AppData.GetTeam(teamId).Wait().Result.Competities.Single(c => c.CompId == compId);
        }

        [Fact]
        public async Task UpdateFillsTablesSkipsUnchangedAndFailsWithoutService()
        {
            AppHost.Init();
            // Clearing UpdateDevice removes the stored edit dates, so the next Update treats each
            // table as changed; clearing Translate and the memory cache means the checks below see
            // only this fetch.
            Database.ClearTable<UpdateDevice>();
            Database.ClearTable<Translate>();
            DataManager.ClearMemoryCache();

            // True here means tables were fetched and written.
            Assert.True(await UpdateManager.Update("my-club"));
            var translations = Database.CountTable<Translate>();
            Assert.True(translations > 50 && Database.CountTable<MenuItem>() > 0 && Database.CountTable<Pagina>() > 0);
            // Checks that a key resolves through the translations just fetched.
            Assert.Equal("OK", "knop_oke".Translate());
            Assert.Equal(new DateTime(2025, 1, 15, 10, 0, 0), UpdateManager.GetUpdateDevice("translate").EditDate);

            // Nothing changed on the server: no table is fetched again.
            Assert.False(await UpdateManager.Update("my-club"));
            // The row count equals the first fetch's count, so nothing was added or duplicated.
            Assert.Equal(translations, Database.CountTable<Translate>());

            // Without the service the update fails as a whole and the tables stay.
            var success = true;
            // Records the Success flag of the UpdateFinished event; success starts true, so the
            // final assert fails if no event arrives with false.
            EventHandler finished = (s, e) => success = ((UpdateFinishedEventArgs)e).Success;
            var url = ApiParserDWS.BaseUrl;
            UpdateManager.UpdateFinished += finished;
            try
            {
                ApiParserDWS.BaseUrl = "http://127.0.0.1:9/";
                Assert.False(await UpdateManager.Update("my-club"));
            }
            finally
            {
                ApiParserDWS.BaseUrl = url;
                UpdateManager.UpdateFinished -= finished;
            }
            // Update reported the failure through UpdateFinished as well as through its return
            // value.
            Assert.False(success);
            // The failed update kept the rows from the earlier fetch.
            Assert.Equal(translations, Database.CountTable<Translate>());
        }

        [Fact]
        public void InitLoadsKnownClubAndTranslatesErrorOfUnknownClub()
        {
            Club();
            Assert.Equal("My Club", AppData.Config.Clubnaam);
            Assert.Equal(4, AppData.GetSponsors().Count);

            var unknown = AppData.Init("geen-club").Wait().Result;
            Assert.False(unknown.Result);
            Assert.Equal(DataResponseType.Message, unknown.Type);
            Assert.Equal("Deze club is niet bekend.", unknown.Message);
            // A failed Init clears the previously loaded config, so AppData has no club
            // afterwards.
            Assert.Null(AppData.Config);

            // Loads my-club again so the state left for the next test has a club.
            Assert.True(AppData.Init("my-club").Wait().Result.Result);
        }

        [Fact]
        public void TeamsCarryTheirOwnCompetitionsAndFilterByCategory()
        {
            Club();
            var teams = AppData.GetTeams().Wait().Result;
            Assert.Equal(new[] { "T100", "T101", "T102" }, teams.Select(t => t.TeamId));
            Assert.Equal(new[] { "C1", "C2" }, teams[0].Competities.Select(c => c.CompId));
            // Each competition carries the id of the team it was read under.
            Assert.All(teams, t => Assert.All(t.Competities, c => Assert.Equal(t.TeamId, c.TeamId)));

            Assert.Equal(new[] { "Senioren", "Junioren" }, AppData.GetTeamsCategories().Wait().Result);
            // The lower-case name finds the category listed as Senioren.
            Assert.Equal(new[] { "T100", "T102" }, AppData.GetTeamsCategorie("senioren").Wait().Result.Select(t => t.TeamId));

            // Another club's teams replace these; its team without a category is in no category.
            Assert.True(AppData.Init("vv-voorbeeld").Wait().Result.Result);
            // Only T200 remains, so the earlier club's teams are gone.
            Assert.Equal(new[] { "T200" }, AppData.GetTeamsCategorie("senioren").Wait().Result.Select(t => t.TeamId));
            // Puts back my-club for the tests that run after this one.
            Assert.True(AppData.Init("my-club").Wait().Result.Result);
        }

        [Fact]
        public void TeamInfoMergesResultsAndProgrammeOfTheTeamNewestFirst()
        {
            Club();
            var matches = AppData.GetTeamInfo("T100", Comp("T100", "C1")).Wait().Result;
            // M1003 and M1005 are in the poule without T100.
            Assert.Equal(new[] { "M1004", "M1002", "M1001" }, matches.Select(m => m.MatchId));
            // The programme match comes before the results, and the results run from newest to
            // oldest.
            Assert.Equal(new[] { MatchState.Program, MatchState.Result, MatchState.Result }, matches.Select(m => m.State));
            // Every merged match is marked with the team it was asked for.
            Assert.All(matches, m => Assert.Equal("T100", m.ClubTeamId));
        }

        [Fact]
        public void StatisticsGiveStandingRankAndFormBeforeTheMatch()
        {
            Club();
            var matches = AppData.GetTeamInfo("T100", Comp("T100", "C1")).Wait().Result;

            // M1004 T100 - T200: T100 drew away (M1002), won at home (M1001); T200 lost at home (M1003).
            var stats = AppData.GetTeamStatistics(matches.Single(m => m.MatchId == "M1004")).Wait().Result;
            // The home team is T100, ranked 1; T200 is ranked 4.
            Assert.Equal(1, stats.ThuisTeam.Ranking);
            Assert.Equal(4, stats.UitTeam.Ranking);
            // Form is listed newest first: the draw in M1002, then the win in M1001.
            Assert.Equal(new[] { MatchResult.Gelijk, MatchResult.Winst }, stats.ThuisTeam.Results);
            Assert.Equal(new[] { MatchResult.Verloren }, stats.UitTeam.Results);

            // M1002 itself and later matches do not count.
            stats = AppData.GetTeamStatistics(matches.Single(m => m.MatchId == "M1002")).Wait().Result;
            // In M1002 T100 plays away, and its win in M1001 is the only earlier match; the home
            // team has no earlier result.
            Assert.Equal(new[] { MatchResult.Winst }, stats.UitTeam.Results);
            Assert.Empty(stats.ThuisTeam.Results);
        }

        [Fact]
        public void RankingListsStandingFirstThenPeriodsByPosition()
        {
            Club();
            var ranking = AppData.GetRanking("T100", Comp("T100", "C1")).Wait().Result;
            // Distinct keeps the first appearance of each period, so this also checks that Stand
            // rows come before Periode 1, and Periode 1 before Periode 2.
            Assert.Equal(new[] { "Stand", "Periode 1", "Periode 2" }, ranking.Select(r => r.Periode).Distinct());
            foreach (var periode in ranking.GroupBy(r => r.Periode))
                Assert.Equal(Enumerable.Range(1, periode.Count()), periode.Select(r => r.Positie));
        }

        [Fact]
        public void FavoriteToggleIsStoredAndSelectsTheMatches()
        {
            Club();
            // Empty table and cleared memory cache, so DataManager reads the favourites again from
            // the database.
            Database.ClearTable<Favorite>();
            DataManager.ClearMemoryCache();

            // The toggle returns the new state: true means T101 is now a favourite, stored as one
            // Favorite row.
            Assert.True(DataManager.FavoriteToggle("T101"));
            Assert.Equal("T101", Database.GetItems<Favorite>().Single().TeamId);
            Assert.Equal(new[] { "T101" }, AppData.GetTeamsFavorites().Wait().Result.Select(t => t.TeamId));
            // T101 played away in M2002: the away team counts too.
            Assert.Equal(new[] { "M2002" }, AppData.GetMatchesRecentFavorites(false, MatchState.Program).Wait().Result.Select(m => m.MatchId));
            Assert.Equal(new[] { "M2001" }, AppData.GetMatchesRecentFavorites(false, MatchState.Result).Wait().Result.Select(m => m.MatchId));

            // A second toggle removes the row and returns false.
            Assert.False(DataManager.FavoriteToggle("T101"));
            Assert.Empty(Database.GetItems<Favorite>());
            Assert.False(DataManager.HasFavorites());

            // Resetting the club forgets favourites that were already read.
            Assert.True(DataManager.FavoriteToggle("T101") && DataManager.IsFavorite("T101"));
            // The favourite was read into memory by IsFavorite, and ResetClub drops that.
            DataManager.ResetClub();
            Assert.False(DataManager.IsFavorite("T101"));
        }

        [Fact]
        public void NewsFeedMergesFavouriteMatchesMediaPerDayRssAndTweetsNewestFirst()
        {
            Club();
            Database.ClearTable<Favorite>();
            DataManager.ClearMemoryCache();
            // T102 is the only favourite, so only its matches should appear in the feed.
            DataManager.FavoriteToggle("T102");

            var feed = AppData.GetNewsFeed(true).Wait().Result;
            // Comparing with a descending sort checks that the feed is newest first.
            Assert.Equal(feed.OrderByDescending(i => i.Date).Select(i => i.Date), feed.Select(i => i.Date));
            Assert.DoesNotContain(feed, i => i.Type == NewsItemType.Unknown);
            // Only the favourite's matches.
            Assert.Equal(new[] { "M3002", "M3001" }, feed.Where(i => i.Type == NewsItemType.Match).Select(i => i.Match.MatchId));
            Assert.Equal(3, feed.Count(i => i.Type == NewsItemType.Rss));
            // Tweet 1 and 2 are found by account and by tag, once each; tweet 4 is of another club.
            Assert.Equal(3, feed.Count(i => i.Type == NewsItemType.Twitter));
            // The two photos of one day form one item.
            Assert.Contains(feed, i => i.Type == NewsItemType.MediaPhoto && i.Media.Count == 2);

            var media = AppData.GetNewsFeed(new[] { NewsItemType.MediaVideo, NewsItemType.MediaPhoto }, false).Wait().Result;
            Assert.NotEmpty(media);
            Assert.All(media, i => Assert.Contains(i.Type, new[] { NewsItemType.MediaPhoto, NewsItemType.MediaVideo }));

            // The feed screen's filter keeps the chosen type only, in feed order.
            var rss = Device.Run(() =>
            {
                // The adapter is built on the device thread, with no context, straight from the
                // feed list.
                var adapter = new FeedAdapter(null, feed);
                adapter.Filter(NewsItemType.Rss);
                // Reads the rows the adapter exposes after filtering, in their order.
                return Enumerable.Range(0, adapter.Count).Select(i => adapter[i].SubTitle).ToList();
            });
            Assert.Equal(new[] { "Eerste elftal wint bekerduel", "Clubdag groot succes", "JO17-1 speelt gelijk" }, rss);

            // A second toggle removes T102, so later tests start without a favourite.
            DataManager.FavoriteToggle("T102");
        }

        [Fact]
        public void CacheAddReplacesTheKeyAndExpiredEntriesAreGone()
        {
            // AppCache is used directly, with no service or database.
            var cache = new AppCache();
            cache.Add("k", "oud", DateTime.Now.AddMinutes(5));
            cache.Add("k", "nieuw", DateTime.Now.AddMinutes(5));
            Assert.Equal("nieuw", cache.Get<string, string>("k"));
            // The second Add under "k" replaced the first value, leaving one item.
            Assert.Equal(1, cache.TotalItems());

            cache.Add("verlopen", "x", DateTime.Now.AddMilliseconds(-1));
            // An entry whose expiry has already passed is not returned.
            Assert.Null(cache.Get<string, string>("verlopen"));
        }
    }
}
