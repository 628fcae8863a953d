/*
 * Loads the team named by the teamId extra, then on the UI thread sets the toolbar title and fills
 * the competition spinner. Each spinner selection builds a new pager adapter with one TabItem per
 * CompetitionViewType for that competition. It then re-attaches the tab strip, which recreates its
 * tabs. The strip's styling is set once in OnCreate, before any SetViewPager call reads it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Adapters.Team;
using SybeDex.Droid.Library;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Teams
{
    /// <summary>
    /// One team (extra "teamId"): a tab per CompetitionViewType for the competition picked in the
    /// spinner. Picking another competition rebuilds the tabs.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TeamScreen : BaseActivity
    {
        /// <summary>
        /// This is null until GetTeam succeeds. OnCompetitieSelected copies it into every TabItem,
        /// and selections can only happen after ShowTeam has set both it and the spinner adapter.
        /// </summary>
        private Team team;
        private TextView titleText;
        private Spinner competitieSpinner;
        private CompetitieDropDownAdapter competitieAdapter;
        private ViewPager pager;
        private PagerSlidingTabStrip indicator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TeamScreen);

            FindViewById<RelativeLayout>(Resource.Id.toolbarLayout).SetBackgroundColor(Color.ParseColor(App.Color));
            titleText = FindViewById<TextView>(Resource.Id.toolbarTitle);
            titleText.SetTypeface(App.Bold, TypefaceStyle.Normal);

            competitieSpinner = FindViewById<Spinner>(Resource.Id.competitieSpinner);
            // The handler is subscribed before the spinner has an adapter, so it catches the first
            // selection made once ShowTeam assigns one.
            competitieSpinner.ItemSelected += OnCompetitieSelected;

            pager = FindViewById<ViewPager>(Resource.Id.pageViewPager);
            indicator = FindViewById<PagerSlidingTabStrip>(Resource.Id.pageViewPagerIndicator);
            // These values are read by each later SetViewPager call in OnCompetitieSelected.
            indicator.TabTextSize = AppUtils.DpToPx(10);
            indicator.IndicatorColor = (int)Color.ParseColor(App.Color);
            indicator.ShouldExpand = true;
            indicator.SetTypeface(App.Bold, TypefaceStyle.Normal);

            var result = AppData.GetTeam(Intent.GetStringExtra("teamId"));
            // Only success is handled. On an error or a null team the title stays empty and no
            // tabs are built.
            result.OnSuccess(data =>
            {
                if (data != null)
                    RunOnUiThread(() => ShowTeam(data));
            });
        }

        private void ShowTeam(Team data)
        {
            team = data;
            titleText.Text = team.Name.ToUpper();
            // Setting the adapter selects the first competition, which builds the tabs.
            competitieAdapter = new CompetitieDropDownAdapter(this, team.Competities ?? new List<Competitie>());
            competitieSpinner.Adapter = competitieAdapter;
        }

        private void OnCompetitieSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var tabItems = new List<TabItem>();
            // Tabs follow the enum's value order, each titled with the member name.
            foreach (AppEnums.CompetitionViewType type in Enum.GetValues(typeof(AppEnums.CompetitionViewType)))
            {
                tabItems.Add(new TabItem
                {
                    Type = type,
                    Team = team,
                    Competitie = competitieAdapter[e.Position],
                    Title = type.ToString()
                });
            }
            // Each selection replaces the whole adapter and its pages. SetViewPager must follow,
            // because the strip reads the page titles only when it is called, and it moves its
            // PageSelected handler to this pager.
            pager.Adapter = new TeamPagerAdapter(this, tabItems);
            indicator.SetViewPager(pager);
        }
    }
}
