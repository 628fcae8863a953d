/*
 * Shows a progress loader while AppData.GetClubs runs, then fills the list with a
 * ClubSelectAdapter on the UI thread. On error only the loader is hidden. A tap stores the chosen
 * club's code and ends the activity with Result.Ok. Back is ignored unless the launching intent
 * allowed it.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Base;
using Lsjwzh.Widget.MaterialLoadingProgressBar;

namespace SybeDex.Droid.Screens.Login
{
    /// <summary>
    /// Club picker. The chosen code is stored both as setting and in App.ClubCode, because the
    /// splash re-reads only App.ClubCode, and Result.Ok sends the splash on with it. Back only
    /// works when the "backenabled" extra is true.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClubSelectScreen : BaseActivity
    {
        private ListView list;
        private ClubSelectAdapter adapter;
        private CircleProgressBar loader;
        /// <summary>
        /// This is read once from the intent. It is false when the extra is absent, so by default
        /// the screen cannot be left with back.
        /// </summary>
        private bool backEnabled;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ClubSelect);

            backEnabled = Intent.GetBooleanExtra("backenabled", false);

            var title = FindViewById<TextView>(Resource.Id.title);
            title.Text = "kies je club".ToUpper();
            title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            loader = FindViewById<CircleProgressBar>(Resource.Id.loader);
            loader.SetColorSchemeColors(AppUtils.GetColor(Resource.Color.loading_colour_1), AppUtils.GetColor(Resource.Color.loading_colour_2), AppUtils.GetColor(Resource.Color.loading_colour_3), AppUtils.GetColor(Resource.Color.loading_colour_4));
            loader.Visibility = ViewStates.Visible;

            list = FindViewById<ListView>(Resource.Id.clubList);
            list.ItemClick += OnClubClick;

            var result = AppData.GetClubs();
            result.OnSuccess(data =>
            {
                // The result callbacks may run off the UI thread, so the adapter and loader are
                // only touched inside RunOnUiThread.
                RunOnUiThread(() =>
                {
                    adapter = new ClubSelectAdapter(this, data);
                    list.Adapter = adapter;
                    loader.Visibility = ViewStates.Gone;
                });
            });
            result.OnError(e =>
            {
                // On failure the list never gets an adapter, so it shows no rows.
                RunOnUiThread(() => loader.Visibility = ViewStates.Gone);
            });
        }

        private void OnClubClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter is indexed by the tapped position. Taps can only arrive once the adapter
            // is set, because the list has no rows before that.
            App.ClubCode = adapter[e.Position].Code;
            AppUtils.SaveSetting(AppConstants.CLUBCODE, App.ClubCode);
            SetResult(Result.Ok);
            Finish();
        }

        public override void OnBackPressed()
        {
            // When back is not enabled the press is swallowed, so the activity stays open until a
            // club is picked.
            if (backEnabled)
            {
                base.OnBackPressed();
            }
        }
    }
}
