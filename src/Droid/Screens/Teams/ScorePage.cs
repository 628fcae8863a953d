using Android.App;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// The results tab of a team in a competition, newest first.
    /// </summary>
    public class ScorePage : ListPage
    {
        public ScorePage(Activity context, string teamId, Competitie comp) : base(context)
        {
            Load(AppData.GetResults(teamId, comp), (data) => new TeamMatchesAdapter(context, data));
        }
    }
}
