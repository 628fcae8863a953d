/*
 * Builds one tab of the club overview. The constructor picks one of four AppData queries by the
 * ClubViewType and passes the result to ListPage.Load. Load's callback keeps the loaded list so a
 * tap can find its match by position and send the match's ids to MatchDetailScreen.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using SybeDex.DAL;
using SybeDex.Droid.Adapters.Club;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Match;

namespace SybeDex.Droid.Screens.Club
{
    /// <summary>
    /// A tab of the club overview. Overzicht and Afgelastingen show match cards, Programma and
    /// Uitslagen a list grouped by date. A tap opens the match.
    /// </summary>
    public class BaseClubPage : ListPage
    {
        /// <summary>
        /// This is set inside the adapter callback to the same list the adapter shows. It stays
        /// null until data arrives, but ListPage keeps the list hidden until then, so no tap can
        /// reach OnItemClick earlier.
        /// </summary>
        private List<SybeDex.BL.Match> matches;

        public BaseClubPage(Activity context, ClubViewType type) : base(context)
        {
            List.ItemClick += OnItemClick;

            AppResult<List<SybeDex.BL.Match>> result;
            // Overzicht and Programma both use GetMatchesRecent, the second filtered to the
            // programme state. Afgelastingen has its own query.
            switch (type)
            {
                case ClubViewType.Overzicht:
                    result = AppData.GetMatchesRecent(false);
                    break;
                case ClubViewType.Afgelastingen:
                    result = AppData.GetMatchesCanceled(false);
                    break;
                case ClubViewType.Programma:
                    result = AppData.GetMatchesRecent(false, MatchState.Program);
                    break;
                // The default covers Uitslagen and any other value, and lists results.
                default:
                    result = AppData.GetMatchesRecent(false, MatchState.Result);
                    break;
            }

            Load(result, (data) =>
            {
                matches = data;
                // The date groups need the date order that GetMatchesRecent gives per state.
                if (type == ClubViewType.Programma || type == ClubViewType.Uitslagen)
                    return new ClubMatchesAdapter(context, data);
                return new ClubAdapter(context, data);
            });
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tapped row's position is used directly as an index into the list the adapter was
            // built from.
            var match = matches[e.Position];
            var intent = new Intent(ParentActivity, typeof(MatchDetailScreen));
            intent.PutExtra("matchId", match.MatchId);
            intent.PutExtra("clubTeamId", match.ClubTeamId);
            intent.PutExtra("compId", match.CompId);
            ParentActivity.StartActivity(intent);
        }
    }
}
