using System;
using Android.App;
using SybeDex.DAL;
using SybeDex.Droid.Adapters.Favorites;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Favorites
{
    /// <summary>
    /// A favourites tab: the recent matches of the favourite teams in the given state, as score
    /// cards with form and ranking from ScoreBuilder.
    /// </summary>
    public class BaseFavoPage : ListPage
    {
        public BaseFavoPage(Activity context, MatchState state) : base(context)
        {
            var result = AppData.GetMatchesRecentFavorites(false, state);
            result.OnSuccess((data) =>
            {
                if (data != null && data.Count > 0)
                {
                    var builder = new ScoreBuilder(data);
                    builder.Completed += ScoreBuilderCompleted;
                    builder.Start();
                }
                else
                    ShowEmpty();
            });
            result.OnError((e) => ShowEmpty());
        }

        private void ScoreBuilderCompleted(object sender, EventArgs e)
        {
            var args = e as ScoreBuilder.CompletedEventArgs;
            if (args != null && args.Success)
                ShowList(new FavoAdapter(ParentActivity, args.Items));
            else
                ShowEmpty();
        }
    }
}
