using Android.App;
using Android.Widget;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Match
{
    /// <summary>
    /// Media tab: the match's photos and videos as thumbnail rows per hour, each thumbnail opening
    /// the media screen, and a button to add a photo or video to the match.
    /// </summary>
    public class MatchMediaPage : ListPage
    {
        public MatchMediaPage(Activity context, SybeDex.BL.Match match) : base(context, Resource.Layout.MatchMediaPage)
        {
            var addButton = this.FindViewById<Button>(Resource.Id.mediaAddButton);
            addButton.Text = "Media toevoegen".ToUpper();
            addButton.SetTypeface(App.Bold, Android.Graphics.TypefaceStyle.Normal);
            addButton.Click += (sender, e) => ((MatchDetailScreen)ParentActivity).ShowOptions();

            Load(AppData.GetMediaMatch(match.MatchId), (data) => new FeedAdapter(context, data));
        }
    }
}
