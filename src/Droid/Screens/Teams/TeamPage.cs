using System;
using Android.App;
using SybeDex.BL;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// The team tab: the team's matches in the competition with the opponents' form and ranking,
    /// as TeamBuilder gathers them.
    /// </summary>
    public class TeamPage : ListPage
    {
        public TeamPage(Activity context, string teamId, Competitie comp) : base(context)
        {
            var builder = new TeamBuilder(teamId, comp);
            builder.Completed += TeamBuilderCompleted;
            builder.Start();
        }

        private void TeamBuilderCompleted(object sender, EventArgs e)
        {
            var args = e as TeamBuilder.CompletedEventArgs;
            if (args != null && args.Success && args.Items.Count > 0)
                ShowList(new TeamSummaryAdapter(ParentActivity, args.Items));
            else
                ShowEmpty();
        }
    }
}
