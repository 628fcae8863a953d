/*
 * Home screen with a news feed list and a swipeable strip of match scores. OnCreateView wires the
 * views and starts HandleFeedRefresh, which also runs on each pull gesture. GetFeed loads the
 * general news feed on a background task. Its OnAlways callback stops the refresher and starts
 * HandlePager, so the scores reload after every feed attempt that returns a non-null result,
 * whether it succeeds or fails. GetMatches fetches the home matches and hands them to a
 * ScoreBuilder. The builder's Completed event reaches ScoreBuilderCompleted, which fills the pager
 * and its indicator, or hides the score strip. Page changes are passed to the pager adapter
 * through Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Feed;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Match;
using Lsjwzh.Widget.MaterialLoadingProgressBar;
using Square.Picasso;

namespace SybeDex.Droid.Screens.Fragments
{
    public class HomeFragment : Fragment
    {
        ListView list;
        FeedAdapter adapter;
        /// <summary>
        /// Replaced by a new copy of the data on each successful feed load.
        /// </summary>
        List<NewsItem> items;
        View view;
        Android.Support.V4.View.ViewPager pager;
        LinePageIndicator indicator;
        /// <summary>
        /// Null until the first successful score build; Pager_PageSelected checks for this.
        /// </summary>
        ScorePagerAdapter pagerAdapter;
        /// <summary>
        /// Shown from creation and again at the start of each GetMatches; only the score callbacks
        /// hide it.
        /// </summary>
        CircleProgressBar loader;
        LinearLayout scoreView;
        ScrollChildSwipeRefreshLayout feedRefresher;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Console.WriteLine("### HOME FRAGMENT ###");
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Fragment_Home, container, false);

            view.RequestFocus();

            scoreView = view.FindViewById<LinearLayout>(Resource.Id.scoreview);
            var head = view.FindViewById<RelativeLayout>(Resource.Id.menu_head);
            head.SetBackgroundColor(Color.ParseColor(App.Color));
            var logo = view.FindViewById<ImageView>(Resource.Id.menu_logo_image);
            if (AppData.Config != null && !String.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(Activity)
                    .Load(AppData.Config.Logo)
                    .Into(logo);
            }

            // https://developer.android.com/reference/android/widget/ListView.html
            
            list = view.FindViewById<ListView>(Resource.Id.FeedList);
            pager = view.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.offerpager);
            // ViewPager keeps up to three pages on each side of the current one alive, instead of
            // recreating them while swiping.
            pager.OffscreenPageLimit = 3;
            pager.PageSelected += Pager_PageSelected;
            // Unlike the pager events, the feed handler is added without removing it first.
            list.ItemClick += OnFeedItemClick;
            indicator = view.FindViewById<LinePageIndicator>(Resource.Id.offerpagerindicator);

			loader = view.FindViewById<CircleProgressBar>(Resource.Id.home_loader);
			loader.SetColorSchemeColors(
				Color.ParseColor(App.Color),
				AppUtils.GetColor(Resource.Color.calrezo_yellow),
				AppUtils.GetColor(Resource.Color.calrezo_blue),
				AppUtils.GetColor(Resource.Color.mlpb_progress_stop_color),
				AppUtils.GetColor(Resource.Color.mlpb_progress_color)
			);
			// The loader stays visible until GetMatches or ScoreBuilderCompleted hides it.
			loader.Visibility = ViewStates.Visible;

            feedRefresher = view.FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.feed_swipe_refresh_layout);
            feedRefresher.SetColorSchemeColors(
                Color.ParseColor(App.Color),
                AppUtils.GetColor(Resource.Color.calrezo_yellow),
                AppUtils.GetColor(Resource.Color.calrezo_blue),
                AppUtils.GetColor(Resource.Color.mlpb_progress_stop_color),
                AppUtils.GetColor(Resource.Color.mlpb_progress_color)
            );
            // Pull-to-refresh and the first load share HandleFeedRefresh.
            feedRefresher.Refresh += HandleFeedRefresh;

            // MEASURE
            feedRefresher.Measure(0, 0);

            // Called after the measure, so setting Refreshing inside can show the indicator before
            // the first layout.
            HandleFeedRefresh(feedRefresher, null);

            return view;
        }

        async void HandleFeedRefresh(object sender, EventArgs e)
        {
            Console.WriteLine("### HANDLE FEED ###");

            // Refreshing is set here, so both a pull and the first load show the indicator until
            // OnAlways clears it.
            feedRefresher.Refreshing = true;
            await GetFeed();
        }

        void Pager_PageSelected(object sender, Android.Support.V4.View.ViewPager.PageSelectedEventArgs e)
        {
            if (pagerAdapter != null)
            {
                Console.WriteLine("PAGE SELECTED : " + e.Position);
                // Tells the pager adapter which page is now current; the same call with 0 is made
                // when a new adapter is set.
                pagerAdapter.Update(e.Position);
            }
        }

        /// <summary>
        /// async void, started from a UI-thread callback; the bool that GetMatches returns is
        /// discarded.
        /// </summary>
        async void HandlePager()
        {
            Console.WriteLine("### HANDLE MATCHES ###");
            await GetMatches();
        }


        async System.Threading.Tasks.Task GetFeed()
        {

            // Runs the request off the UI thread, so the callbacks below post their view changes
            // through RunOnUiThread.
            await System.Threading.Tasks.Task.Run(() =>
            {

				Console.WriteLine ("### GETTING NEWS FEED ###");
				// The same general-feed call that FeedFragment makes when it is not showing media.
				var result = AppData.GetNewsFeed(true);

				// With a null result no callbacks are registered, so from here the refresher is
				// not cleared and the matches are not loaded.
				if (result != null) {
					result.OnSuccess ((data) => {
						Console.WriteLine ("### NEWS FEED SUCCESS ###");
						if(data != null){
							// Builds a new list; items is replaced before the adapter that uses it
							// is set on the UI thread.
							items = new List<NewsItem>();	
							foreach(NewsItem item in data){
								items.Add(item);
							}
							// SHOW ITEMS
							if (Activity != null && !Activity.IsFinishing)
							{
								Activity.RunOnUiThread (() => {

									adapter = new FeedAdapter (Activity, items);
									if(list != null){
										list.Adapter = adapter;
										adapter.NotifyDataSetChanged ();
									}

								});
							}

						}
					});

					// An error only logs; the list keeps whatever adapter it had.
					result.OnError ((exception) => {
						Console.WriteLine("### NEWS FEED ERROR ###");
					});

					result.OnAlways (() => {
						if (Activity != null && !Activity.IsFinishing) {
							Activity.RunOnUiThread (() => {

								feedRefresher.Refreshing = false;
								// Starting the score load here ties it to every feed refresh,
								// including pull-to-refresh.
								HandlePager ();
							});
						}
					});
				}

            });
        }

        void OnFeedItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps are resolved against the shown adapter's list; a refresh fills a new items list
            // before its adapter is set.
            var item = adapter[e.Position];

            var date = item.Date.ToString("dd MMM").ToUpper();
            var type = item.Type.ToString();

            switch (item.Type)
            {
                case NewsItemType.Rss:
                    ShowFeedDetail(date, type, item.RSSEntry.Html);
                    break;
                case NewsItemType.Twitter:
                    ShowFeedDetail(date, type, item.Tweet.Html);
                    break;
                case NewsItemType.Match:
                    ShowMatchDetail(item.Match);
                    break;
            }
        }

        void ShowFeedDetail(string date, string type, string html)
        {

            var intent = new Intent(Activity, typeof(FeedDetailScreen));
            intent.PutExtra("date", date);
            intent.PutExtra("type", type);
            intent.PutExtra("html", html);
            StartActivity(intent);
        }

        void ShowMatchDetail(MatchBase item)
        {
            var intent = new Intent(Activity, typeof(MatchDetailScreen));
            intent.PutExtra("matchId", item.MatchId);
            intent.PutExtra("clubTeamId", item.ClubTeamId);
            intent.PutExtra("compId", item.CompId);
            StartActivity(intent);
        }

        #region SCORES 

        /// <summary>
        /// Runs when ScoreBuilder finishes, unless the fragment has left its activity by then. Any
        /// failure, a null event or zero items hides both the loader and the score strip.
        /// </summary>
        void ScoreBuilderCompleted(object sender, EventArgs e)
        {
            if (Activity == null) return;

            if (e != null)
            {
                // Only a CompletedEventArgs with Success set counts as success; any other
                // EventArgs type takes the failure path.
                var args = e as ScoreBuilder.CompletedEventArgs;
                if (args != null && args.Success)
                {
                    Activity.RunOnUiThread(() =>
                    {

                        // SHOW CONTAINER
                        if (scoreView != null)
                        {
                            scoreView.Visibility = ViewStates.Visible;
                        }


                        // ADD ITEMS
                        if (args.Items != null && args.Items.Count > 0)
                        {

                            // Each successful build creates a new pager adapter; the old one is
                            // dropped.
                            pagerAdapter = new ScorePagerAdapter(Activity, args.Items, true);

                            if (pager != null) pager.Adapter = pagerAdapter;

                            // INDICATOR
                            if (indicator != null) indicator.SetViewPager(pager);

                            // RESET
                            pagerAdapter.Update(0);

                            // REMOVE LOADER
                            if (loader != null) loader.Visibility = ViewStates.Gone;


                        }
                        else
                        {
                            // A successful build with no items hides the strip, just as a failure
                            // does.
                            loader.Visibility = ViewStates.Gone;
                            scoreView.Visibility = ViewStates.Gone;
                        }
                    });
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {

                        // ERROR
                        loader.Visibility = ViewStates.Gone;
                        scoreView.Visibility = ViewStates.Gone;

                    });

                }
            }
            else
            {
                Activity.RunOnUiThread(() =>
                {

                    loader.Visibility = ViewStates.Gone;
                    scoreView.Visibility = ViewStates.Gone;

                });

            }

        }

        /// <summary>
        /// Shows the loader, then requests the home matches on a background task. The score strip
        /// itself is updated later through ScoreBuilderCompleted. The true it returns does not
        /// depend on the outcome.
        /// </summary>
        async Task<bool> GetMatches()
        {
            Activity.RunOnUiThread(() =>
            {
                if (loader != null)
                {
                    loader.Visibility = ViewStates.Visible;
                }
            });

            await Task.Run(() =>
            {

				// false is passed through to AppData as the only argument.
				var result = AppData.GetMatchesHome(false);
				if (result != null) {
					result.OnSuccess ((data) => {
                        if (data != null && data.Count > 0)
                        {
                            Console.WriteLine("MATCH DATA AVAILABLE HOME : " + data.Count);
                            // A new builder is made on each load, so each Completed subscription
                            // belongs to that load alone.
                            var builder = new ScoreBuilder(data);
                            builder.Completed -= ScoreBuilderCompleted;
                            builder.Completed += ScoreBuilderCompleted;
                            // START
                            builder.Start();
                        }
                        else
                        {
                            Console.WriteLine("MATCH DATA NULL DATA");
                            // When the fragment has left its activity there are no views to
                            // update.
                            if (Activity == null) return;
                            Activity.RunOnUiThread(() =>
                            {

                                if (loader != null)
                                {
                                    loader.Visibility = ViewStates.Gone;
                                }
                                if (scoreView != null)
                                {
                                    scoreView.Visibility = ViewStates.Gone;
                                }
                            });
                        }
                    });

					// An error hides only the loader; the score strip keeps its last state.
					result.OnError ((e) => {
						Console.WriteLine ("### MATCH DATA ERROR ###");
						if (Activity == null) return;
						Activity.RunOnUiThread (() => {
							// REMOVE LOADER
							if (loader != null) {
								loader.Visibility = ViewStates.Gone;
							}	
						});
					});
				} else {

					// A null result hides both the loader and the strip.
					Activity.RunOnUiThread(() =>
					{

						if (loader != null)
						{
							loader.Visibility = ViewStates.Gone;
						}
						if (scoreView != null)
						{
							scoreView.Visibility = ViewStates.Gone;
						}
					});
				}
            });

            return true;
        }
        #endregion
    }
}
