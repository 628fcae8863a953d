using Android.App;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// The programme tab of a team in a competition, next match first.
    /// </summary>
    public class ProgramPage : ListPage
    {
        public ProgramPage(Activity context, string teamId, Competitie comp) : base(context)
        {
            Load(AppData.GetProgram(teamId, comp), (data) => new TeamMatchesAdapter(context, data));
        }
    }
}
