using Android.App;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// The standings tab of a team's competition, per period.
    /// </summary>
    public class PositionPage : ListPage
    {
        public PositionPage(Activity context, string teamId, Competitie comp) : base(context)
        {
            Load(AppData.GetRanking(teamId, comp), (data) => new TeamPositionAdapter(context, data));
        }
    }
}
