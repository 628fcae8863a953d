/*
 * Walks the favourites panel, the teams and team screens, and the club overview. It taps list rows
 * and buttons and reads the texts of the ViewPager pages. Tap waits for a list's adapter, then
 * clicks the first adapter position its predicate accepts; TapMenu builds on Tap, and Page polls a
 * page's texts. Each screen test also builds its own adapter over one loaded item and one item
 * without logos, reuses a row view through AppHost.Recycle, and checks that no logo carries over.
 * Favourites are stored in the database, so the favourites test deletes them before it starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Adapters.Club;
using SybeDex.Droid.Adapters.Favorites;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Club;
using SybeDex.Droid.Screens.Match;
using SybeDex.Droid.Screens.Teams;
using Xunit;
using Id = SybeDex.Resource.Id;

namespace SybeDex.Tests
{
    /// <summary>Jobs 11 to 13: favourite teams, the teams screens and the club overview.</summary>
    public class TeamClubTests
    {
        private static void Tap(ListView list, Func<int, bool> pick)
        {
            // The failure message names the unloaded list instead of reporting a bare timeout.
            Assert.True(Device.WaitFor(() => list.Adapter != null, 30000), "list not loaded");
            Device.Run(() =>
            {
                // First throws when no position matches. The chosen position is also passed as the
                // row id of the click.
                var pos = Enumerable.Range(0, list.Adapter.Count).First(pick);
                list.PerformItemClick(list.GetChildAt(pos), pos, pos);
            });
        }

        private static void TapMenu(View root, Func<BL.MenuItem, bool> pick)
        {
            var menu = AppHost.Find<ListView>(root, Id.menuList);
            // The predicate sees the menu item at each position, not its view.
            Tap(menu, i => pick(((MenuAdapter)menu.Adapter)[i]));
        }

        private static void Click(View root, int id)
        {
            Device.Run(() => AppHost.Find<View>(root, id).PerformClick());
        }

        /// <summary>Waits until page i of the pager shows the text; returns the page's texts.</summary>
        private static string Page(ViewPager pager, int i, string text)
        {
            // The texts are read afresh on each poll, because the page fills in after loading.
            Func<string> texts = () => AppHost.Texts(pager.GetChildAt(i));
            // On failure, the message shows what page i did contain.
            Assert.True(Device.WaitFor(() => texts().Contains(text), 30000), "'" + text + "' not on page " + i + ": " + Device.Run(texts));
            return Device.Run(texts);
        }

        private static int Rows(ViewPager pager, int i)
        {
            // Counts the rows of the adapter, not the visible rows.
            return Device.Run(() => AppHost.Find<ListView>(pager.GetChildAt(i), Id.feedList).Adapter.Count);
        }

        [Fact]
        public void TappedTeamBecomesFavouriteWithItsMatchesAndTapAgainRemovesIt()
        {
            var main = AppHost.StartMain();
            // Favourites left over from an earlier test are deleted, so the panel starts empty.
            foreach (var favorite in DataManager.GetFavorites())
                DataManager.DeleteFavorite(favorite.TeamId);
            var root = Device.ContentView(main);
            var pager = AppHost.Find<ViewPager>(root, Id.favoPager);
            var teams = AppHost.Find<ListView>(root, Id.addFavoList);
            Click(root, Id.rightMenuButton);

            // Tapping a team between two presses of the add button toggles it as a favourite. This
            // first round adds T101, and the second round below removes it.
            Click(root, Id.addMenuButton);
            Tap(teams, i => ((TeamsAdapter)teams.Adapter)[i].TeamId == "T101");
            Click(root, Id.addMenuButton);
            Assert.Equal(new[] { "T101" }, Database.GetItems<Favorite>().Select(f => f.TeamId));
            Page(pager, 0, "ROOD-WIT '58 JO17-1");
            Page(pager, 1, "FC DORP JO17-1");
            // Each of the two pages holds one match row.
            Assert.Equal((1, 1), (Rows(pager, 0), Rows(pager, 1)));
            // A reused card of a match without logos and statistics keeps nothing of the card before.
            var list = AppHost.Find<ListView>(pager.GetChildAt(0), Id.feedList);
            var played = Device.Run(() => ((FavoAdapter)list.Adapter)[0]);
            var plain = new ScoreItem { Match = new BL.Match { ThuisClub = "FC Dorp JO17-1", UitClub = "My Club JO17-1", Tijd = "1100" } };
            var card = AppHost.Recycle(new FavoAdapter(main, new List<ScoreItem> { played, plain }), list, 0, 1);
            Assert.Equal(new string[] { null, null }, AppHost.Images(card, Id.tv_team_logo));
            // For the match without statistics, each place field shows a dash.
            Assert.Equal(new[] { "-", "-" }, Device.Run(() => AppHost.Walk(card).Where(v => v.Id == Id.tv_team_place).Select(v => ((TextView)v).Text)));

            Click(root, Id.addMenuButton);
            Tap(teams, i => ((TeamsAdapter)teams.Adapter)[i].TeamId == "T101");
            Click(root, Id.addMenuButton);
            Assert.Empty(Database.GetItems<Favorite>());
            // With no favourite left, both pages show the no-data text.
            Page(pager, 0, "GEEN GEGEVENS");
            Page(pager, 1, "GEEN GEGEVENS");
        }

        [Fact]
        public void TeamsMenuOpensTheTeamWithItsPagesAndAnotherCompetitionRebuildsThem()
        {
            var main = AppHost.StartMain();
            // The menu row is chosen by its screen type, not its title.
            TapMenu(Device.ContentView(main), item => item.Type == ScreenType.TEAMS);
            var teams = Device.ContentView(AppHost.WaitFor<TeamsScreen>());
            var list = AppHost.Find<ListView>(teams, Id.teamsList);
            Tap(list, i => ((TeamsAdapter)list.Adapter)[i].TeamId == "T100");
            var root = Device.ContentView(AppHost.WaitFor<TeamScreen>());
            var pager = AppHost.Find<ViewPager>(root, Id.pageViewPager);

            Assert.Contains("SV DE POLDER 1", Page(pager, 0, "ROOD-WIT '58 1"));
            // The summary page lists three matches.
            Assert.Equal(3, Rows(pager, 0));
            Assert.Contains("VV Voorbeeld 1\n0-3\nRood-Wit '58 1", Page(pager, 1, "My Club 1\n2-1\nRood-Wit '58 1"));
            Page(pager, 2, "1\nMy Club 1\n2\n1\n1\n0\n4\n3-2\n2\nRood-Wit '58 1");
            Page(pager, 3, "My Club 1\n14:00\nVV Voorbeeld 1");
            // Fast scroll has a label for each section of the results and the programme.
            foreach (var i in new[] { 1, 3 })
            {
                var sections = Device.Run(() => (ISectionIndexer)AppHost.Find<ListView>(pager.GetChildAt(i), Id.feedList).Adapter);
                // The section reported for a position past the end, plus one, must equal the
                // number of labels: if it is 2, three labels are expected. A null label array
                // fails the check.
                Assert.Equal(sections.GetSectionForPosition(int.MaxValue) + 1, sections.GetSections()?.Length);
            }
            // A reused row of a club without a logo keeps no logo of the row before.
            var summary = AppHost.Find<ListView>(pager.GetChildAt(0), Id.feedList);
            var first = Device.Run(() => ((TeamSummaryAdapter)summary.Adapter)[0]);
            // The statistics are copied from the first row, so the two rows differ only in their
            // logos.
            var plain = new MatchItem { MatchBase = new BL.Match { ThuisClub = "FC Dorp 1", UitClub = "My Club 1", Tijd = "1400" }, Stats = first.Stats };
            Assert.Equal(new string[] { null }, AppHost.Images(AppHost.Recycle(new TeamSummaryAdapter(main, new List<MatchItem> { first, plain }), summary, 0, 1), Id.Icon));
            var standing = AppHost.Find<ListView>(pager.GetChildAt(2), Id.feedList);
            var top = Device.Run(() => ((TeamPositionAdapter)standing.Adapter)[0]);
            // The standings check works the same way: the same period and no logo.
            var noLogo = new Ranking { Naam = "FC Dorp 1", Periode = top.Periode };
            Assert.Equal(new string[] { null }, AppHost.Images(AppHost.Recycle(new TeamPositionAdapter(main, new List<Ranking> { top, noLogo }), standing, 0, 1), Id.Icon));

            // Choosing the second competition must rebuild pages 1 to 3 with its data. Its
            // programme is empty, so page 3 shows the no-data text.
            Device.Run(() => AppHost.Find<Spinner>(root, Id.competitieSpinner).SetSelection(1));
            Page(pager, 1, "Zwart-Wit 1\n1-4\nMy Club 1");
            Page(pager, 2, "2\nZwart-Wit 1");
            Page(pager, 3, "GEEN GEGEVENS");
            Assert.Empty(Device.Errors);
        }

        [Fact]
        public void ClubOverviewListsMatchesPerTabAndOpensTheTappedMatch()
        {
            var main = AppHost.StartMain();
            TapMenu(Device.ContentView(main), item => item.Titel == "Cluboverzicht");
            var root = Device.ContentView(AppHost.WaitFor<ClubScreen>());
            var pager = AppHost.Find<ViewPager>(root, Id.pageViewPager);
            // The tab titles appear in this order as one run of texts.
            Assert.Contains("OVERZICHT\nAFGELASTINGEN\nPROGRAMMA\nUITSLAGEN", AppHost.Texts(root));

            Page(pager, 0, "2-1");
            Assert.Contains("AFG\n", Page(pager, 1, "SV DE POLDER VR1\nMY CLUB VR1"));
            Page(pager, 2, "FC Dorp JO17-1\n11:00\nMy Club JO17-1");
            Assert.StartsWith("SV De Polder VR1\nAFG\nMy Club VR1\nZwart-Wit 1\n1-4", Page(pager, 3, "2-1"));
            // Row counts of the overview, cancellations, programme and results pages, in that
            // order.
            Assert.Equal(new[] { 8, 1, 2, 6 }, Enumerable.Range(0, 4).Select(i => Rows(pager, i)));
            // A reused card of a match without logos keeps no logo of the card before.
            var overview = AppHost.Find<ListView>(pager.GetChildAt(0), Id.feedList);
            var played = Device.Run(() => ((ClubAdapter)overview.Adapter)[0]);
            var plain = new BL.Match { ThuisClub = "FC Dorp 1", UitClub = "My Club 1", Tijd = "1400" };
            var card = AppHost.Recycle(new ClubAdapter(main, new List<BL.Match> { played, plain }), overview, 0, 1);
            Assert.Equal(new string[] { null, null }, AppHost.Images(card, Id.icon));

            var results = Device.Run(() => AppHost.Find<ListView>(pager.GetChildAt(3), Id.feedList));
            // Row 1 of the results list is the Zwart-Wit 1 match, and the opened screen must
            // receive that match's ids.
            Device.Run(() => results.PerformItemClick(results.GetChildAt(1), 1, 1));
            var match = AppHost.WaitFor<MatchDetailScreen>();
            Assert.Equal(("M1011", "T100", "C2"), (match.Intent.GetStringExtra("matchId"), match.Intent.GetStringExtra("clubTeamId"), match.Intent.GetStringExtra("compId")));
            // The opened screen must load and show the opponent's name.
            Assert.True(Device.WaitFor(() => AppHost.Texts(Device.ContentView(match)).Contains("ZWART-WIT 1"), 30000));
            Assert.Empty(Device.Errors);
        }
    }
}
