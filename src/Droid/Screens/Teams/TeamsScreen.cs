/*
 * Shows the club's teams in a list. OnCreate colours the toolbar, shows the loader and asks
 * AppData.GetTeamsCategorie for the teams. On success a TeamsAdapter is bound to the list on the
 * UI thread and the loader is hidden. On error only the loader is hidden, so the list stays empty
 * with no message. A row tap opens TeamScreen with that row's TeamId as the "teamId" extra.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Base;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// All teams of the club; the star marks a favourite, a tap on the row opens the team.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TeamsScreen : BaseActivity
    {
        private ListView list;
        private TeamsAdapter adapter;
        private CircleProgressBar loader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TeamsScreen);

            FindViewById<RelativeLayout>(Resource.Id.toolbarLayout).SetBackgroundColor(Color.ParseColor(App.Color));
            var title = FindViewById<TextView>(Resource.Id.toolbarTitle);
            title.Text = "teams".ToUpper();
            title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            loader = FindViewById<CircleProgressBar>(Resource.Id.loader);
            loader.SetColorSchemeColors(AppUtils.GetColor(Resource.Color.loading_colour_1), AppUtils.GetColor(Resource.Color.loading_colour_2), AppUtils.GetColor(Resource.Color.loading_colour_3), AppUtils.GetColor(Resource.Color.loading_colour_4));
            loader.Visibility = ViewStates.Visible;

            list = FindViewById<ListView>(Resource.Id.teamsList);
            list.ItemClick += OnTeamClick;

            var result = AppData.GetTeamsCategorie();
            result.OnSuccess(data =>
            {
                // Views are changed only through RunOnUiThread, so it does not matter which thread
                // runs the success callback.
                RunOnUiThread(() =>
                {
                    adapter = new TeamsAdapter(this, data);
                    list.Adapter = adapter;
                    loader.Visibility = ViewStates.Gone;
                });
            });
            // The list never gets an adapter on this path, so no rows exist and OnTeamClick cannot
            // fire.
            result.OnError(e =>
            {
                RunOnUiThread(() => loader.Visibility = ViewStates.Gone);
            });
        }

        /// <summary>
        /// A row exists only after the adapter has been set on success, so adapter is not null when
        /// a tap arrives.
        /// </summary>
        private void OnTeamClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var intent = new Intent(this, typeof(TeamScreen));
            intent.PutExtra("teamId", adapter[e.Position].TeamId);
            StartActivity(intent);
        }
    }
}
