/*
 * Sets up the club overview activity. It colours the toolbar with the app colour and builds one
 * ClubTabItem per ClubViewType, feeding them to a ClubPagerAdapter. It then styles the tab strip
 * and attaches it to the pager.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using SybeDex.Droid.Adapters.Club;
using SybeDex.Droid.Library;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Screens.Club
{
    /// <summary>
    /// The club's match overview: a tab per ClubViewType.
    /// </summary>
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClubScreen : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ClubScreen);

            FindViewById<RelativeLayout>(Resource.Id.toolbarLayout).SetBackgroundColor(Color.ParseColor(App.Color));
            var title = FindViewById<TextView>(Resource.Id.toolbarTitle);
            title.Text = "cluboverzicht".ToUpper();
            title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            var tabItems = new List<ClubTabItem>();
            // Enum.GetValues returns the members in order of their underlying values. The tab
            // title is the member name itself, so renaming a member changes the visible tab text.
            foreach (ClubViewType type in Enum.GetValues(typeof(ClubViewType)))
            {
                tabItems.Add(new ClubTabItem { Title = type.ToString(), Type = type });
            }

            var pager = FindViewById<ViewPager>(Resource.Id.pageViewPager);
            pager.Adapter = new ClubPagerAdapter(this, tabItems);

            var indicator = FindViewById<PagerSlidingTabStrip>(Resource.Id.pageViewPagerIndicator);
            // These properties must be set before SetViewPager, which reads them while it creates
            // the tab views.
            indicator.TabTextSize = AppUtils.DpToPx(10);
            // The colour is cast to a packed ARGB int, which the strip unpacks again into the
            // selected tab's text colour.
            indicator.IndicatorColor = (int)Color.ParseColor(App.Color);
            indicator.ShouldExpand = true;
            indicator.SetTypeface(App.Bold, TypefaceStyle.Normal);
            indicator.SetViewPager(pager);
        }
    }
}
