/*
 * Shows a swipe-to-refresh list of news items: the media feed (video and photo items) when the
 * "media" argument is true, otherwise the general feed. OnCreateView wires the views and starts a
 * load at once through createFeed, which calls the same HandleRefresh that a pull gesture fires.
 * getFeed calls AppData.GetNewsFeed on a background task. Its result callbacks return to the UI
 * thread to build a new FeedAdapter, rebuild the type filter spinner and switch between the list
 * and the empty state. Picking a spinner entry filters or resets the adapter, and tapping a row
 * opens a detail activity chosen by the item's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Adapters;
using SybeDex.Droid.Screens.Base;
using SQLite;
using Square.Picasso;

namespace SybeDex.Droid.Screens.Fragments
{
    public class FeedFragment : Fragment
    {
        ListView list;
        FeedAdapter adapter;
        /// <summary>
        /// Holds the last non-empty feed; it is replaced as a whole on each successful load.
        /// </summary>
        List<NewsItem> items;
        /// <summary>
        /// Spinner entries, in spinner position order; spinnerItemSelected maps a position to a
        /// type through this list, so it must always match the adapter set on the spinner.
        /// </summary>
        List<MediaFilterItem> dropDownItems;
        DropDownFilterAdapter dropDownAdapter;
        View view;
        ScrollChildSwipeRefreshLayout feedRefresher;
        LinearLayout dropDown;
        Spinner spinner;
        /// <summary>
        /// Read once from the "media" argument; it picks both the feed request and which types get
        /// filter entries.
        /// </summary>
        bool isMedia;
        LinearLayout noData;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Fragment_Feed, container, false);

            isMedia = Arguments.GetBoolean("media");

            System.Console.WriteLine("### FEED IS MEDIA" + isMedia.ToString());

            // INIT LIST
            list = view.FindViewById<ListView>(Resource.Id.FeedList);
            // Unsubscribing first means the handler stays attached once, even if this runs twice
            // for the same ListView.
            list.ItemClick -= onFeedItemClick;
            list.ItemClick += onFeedItemClick;

            // INIT REFRESHER
            feedRefresher = view.FindViewById<ScrollChildSwipeRefreshLayout>(Resource.Id.feed_swipe_refresh_layout);
            feedRefresher.SetColorSchemeColors(
                Color.ParseColor(App.Color),
                AppUtils.GetColor(Resource.Color.calrezo_yellow),
                AppUtils.GetColor(Resource.Color.calrezo_blue),
                AppUtils.GetColor(Resource.Color.mlpb_progress_stop_color),
                AppUtils.GetColor(Resource.Color.mlpb_progress_color)
            );
            // Pull-to-refresh and the first load (createFeed) both run through HandleRefresh.
            feedRefresher.Refresh += HandleRefresh;

            var logo = view.FindViewById<ImageView>(Resource.Id.menu_logo_image);
            if (AppData.Config != null && !String.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(Activity)
                    .Load(AppData.Config.Logo)
                    .Into(logo);
            }

            dropDown = view.FindViewById<LinearLayout>(Resource.Id.dropDown);
            var head = view.FindViewById<RelativeLayout>(Resource.Id.menu_head);

            head.SetBackgroundColor(Color.ParseColor(App.Color));

            spinner = view.FindViewById<Spinner>(Resource.Id.filterSpinner);
            spinner.ItemSelected += spinnerItemSelected;
            // The spinner stays hidden until ToggleData(true) runs after data arrives; Invisible
            // keeps its space in the layout.
            spinner.Visibility = ViewStates.Invisible;

            // ADD FILTER ITEM IF AVAILABLE
            dropDownItems = new List<MediaFilterItem>();

            noData = view.FindViewById<LinearLayout>(Resource.Id.empty_state_view);
            
            // LABEL
            var dataLabel = noData.FindViewById<TextView>(Resource.Id.label);
            
            // COLOR ROUNDS
            var big = noData.FindViewById<ImageView>(Resource.Id.circle_big);
            // SrcAtop tints the circle drawables while keeping their shapes.
            big.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.calrezo_blue_overlay), PorterDuff.Mode.SrcAtop);
            var small = noData.FindViewById<ImageView>(Resource.Id.circle_small);
            small.Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
            
            dataLabel.Text = Extensions.Translate("no_data").ToUpper();
            dataLabel.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var logoImage = noData.FindViewById<ImageView>(Resource.Id.page_logo);
            if (AppData.Config != null && !String.IsNullOrEmpty(AppData.Config.Logo))
            {
                Picasso.With(Activity)
                    .Load(AppData.Config.Logo)
                    .Into(logoImage);
            }

            // Must come last, because the load callbacks use list, noData, dropDown and spinner,
            // which are all looked up above.
            createFeed();

            return view;
        }

        void spinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Console.WriteLine("TYPE :" + dropDownItems[e.Position].Type);
          
            // The tracked name is the Java class string without its leading "class ", joined by
            // "_" to the chosen type, so picking Rss tracks the class name followed by "_Rss".
            AppUtils.Track(this.Class.ToString().Replace("class ", "") + "_" + dropDownItems[e.Position].Type);
            
            // RESET ADAPTER 
            if (adapter != null)
            {
                // The Unknown entry acts as "show all". Until the first load creates an adapter,
                // selections are ignored.
                if (dropDownItems[e.Position].Type == NewsItemType.Unknown)
                {
                    adapter.Reset();
                }
                else
                {
                    // FILTER ON ITEM TYPE
                    adapter.Filter(dropDownItems[e.Position].Type);
                }
            }
        }

        void createFeed()
        {
            Console.WriteLine("## GETTING FEED ... ##");
            // Measuring before setting Refreshing gives the refresh indicator a size, so it can be
            // shown before the first layout pass.
            feedRefresher.Measure(0, 0);
            feedRefresher.Refreshing = true;
            // The sender and the null args are ignored by HandleRefresh.
            HandleRefresh(feedRefresher, null);
        }

        /// <summary>
        /// async void because this is an event handler; no caller can await it or catch its
        /// exceptions.
        /// </summary>
        async void HandleRefresh(object sender, EventArgs e)
        {
            await getFeed();
        }

        async System.Threading.Tasks.Task getFeed()
        {
            // Task.Run keeps the feed request off the UI thread. Every view change below is
            // therefore wrapped in Activity.RunOnUiThread.
            await System.Threading.Tasks.Task.Run(() =>
            {
                // The media feed requests only MediaVideo and MediaPhoto items with false as the
                // flag. The general feed calls the overload with true.
                var result = (isMedia) ? AppData.GetNewsFeed(new NewsItemType[]{NewsItemType.MediaVideo, NewsItemType.MediaPhoto }, false) : AppData.GetNewsFeed(true);
                // A null result registers no callbacks, so only the refresher is stopped (below)
                // and the list or empty state stays as it was.
                if (result != null)
                {
					result.OnSuccess((data) =>
                    {
                        Console.WriteLine("## GOT FEED ##");

                        Activity.RunOnUiThread(() =>
                        {
                            // ADD ITEMS

                            if (data != null && data.Count > 0)
                            {

                                // A fresh adapter drops any filter chosen before, and
                                // loadFilterData rebuilds the spinner with counts from the new
                                // data.
                                items = data;
                                adapter = new FeedAdapter(Activity, items);
                                list.Adapter = adapter;
                                adapter.NotifyDataSetChanged();
                                loadFilterData(data);

                                ToggleData(true);
                            }
                            else
                            {

                                // On null or empty data the empty state replaces the list; the old
                                // adapter stays on the hidden list.
                                ToggleData(false);
                            }

                        });

                    });
                    // An error shows the empty state even if an earlier load had filled the list.
                    result.OnError((exception) =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            ToggleData(false);
                        });

                    });
                    // Runs after success or error, so the spinning indicator always stops once a
                    // non-null result finishes.
                    result.OnAlways(() =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            feedRefresher.Refreshing = false;
                        });
                    });
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        feedRefresher.Refreshing = false;
                    });                  
                }
            });
        }

        /// <summary>
        /// Builds one spinner entry per NewsItemType value allowed for this feed. The title is the
        /// translated label plus the count of items of that type, and zero counts still give an
        /// entry. Facebook never gets one. The media feed lists only MediaPhoto and MediaVideo; the
        /// general feed lists every other type except those two. Unknown is always added, without a
        /// count, and resets the filter when picked. Example: a general feed with 3 Rss items and 2
        /// Twitter items gives "… (3)" and "… (2)" entries, plus "(0)" entries for the other
        /// allowed types.
        /// </summary>
        void loadFilterData(List<NewsItem> data)
        {
            dropDownItems = new List<MediaFilterItem>();

            foreach (NewsItemType itemType in Enum.GetValues(typeof(NewsItemType)))
            {
                // Counts over the whole loaded data, not over what the adapter currently shows.
                var count = data.Where(item => item.Type == itemType).ToList().Count;

                if (itemType != NewsItemType.Facebook && itemType != NewsItemType.Unknown)
                {
                    if (isMedia)
                    {
                        if (itemType == NewsItemType.MediaPhoto || itemType == NewsItemType.MediaVideo)
                        {
                            // The translation key is "nieuws_filter_" plus the enum name,
                            // lowercased: Rss uses "nieuws_filter_rss".
                            dropDownItems.Add(new MediaFilterItem()
                            {
                                Title = Extensions.Translate(("nieuws_filter_" + itemType).ToLower()) + " (" + count + ")",
                                Id = (int)itemType,
                                Type = itemType
                            });
                        }
                    }
                    else if (itemType != NewsItemType.MediaPhoto && itemType != NewsItemType.MediaVideo)
                    {
                        dropDownItems.Add(new MediaFilterItem()
                        {
                            Title = Extensions.Translate(("nieuws_filter_" + itemType).ToLower()) + " (" + count + ")",
                            Id = (int)itemType,
                            Type = itemType
                        });
                    }
                }
                else if (itemType == NewsItemType.Unknown)
                {
                    Console.WriteLine("UNKNOWN?");
                    dropDownItems.Add(new MediaFilterItem()
                    {
                        Title = Extensions.Translate(("nieuws_filter_" + itemType).ToLower()),
                        Id = (int)itemType,
                        Type = itemType
                    });
                }

            }

            // Sorting by translated title sets the spinner order. Positions come from this sorted
            // list, not from enum order.
            dropDownItems = dropDownItems.OrderBy(x => x.Title).ToList();

            dropDownAdapter = new DropDownFilterAdapter(Activity, dropDownItems);

            // The new adapter replaces the old one, matching dropDownItems, which was also
            // replaced above.
            spinner.Adapter = dropDownAdapter;
        }

        void onFeedItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Position indexes the adapter's filtered list, so it matches the tapped row.
            var item = adapter[e.Position];

            // The date is the day and short month, uppercased for display; the month name follows
            // the current culture.
            var date = item.Date.ToString("dd MMM").ToUpper();
            var type = item.Type.ToString();

            // Only Rss, Twitter and Match items open a screen; taps on any other type do nothing.
            switch (item.Type)
            {
                case NewsItemType.Rss:
                    showFeedDetail(date, type, item.RSSEntry.Html);
                    break;
                case NewsItemType.Twitter:
                    showFeedDetail(date, type, item.Tweet.Html);
                    break;
                case NewsItemType.Match:
                    showMatchDetail(item.Match);
                    break;
            }
        }

        /// <summary>
        /// The date and type are formatted by the caller. The HTML body travels to FeedDetailScreen
        /// as an intent extra.
        /// </summary>
        void showFeedDetail(string date, string type, string html)
        {

            var intent = new Intent(Activity, typeof(Feed.FeedDetailScreen));
            intent.PutExtra("date", date);
            intent.PutExtra("type", type);
            intent.PutExtra("html", html);
            StartActivity(intent);
        }

        void showMatchDetail(MatchBase item)
        {
            // The match is identified to MatchDetailScreen by three ids, passed as extras.
            var intent = new Intent(Activity, typeof(Match.MatchDetailScreen));
            intent.PutExtra("matchId", item.MatchId);
            intent.PutExtra("clubTeamId", item.ClubTeamId);
            intent.PutExtra("compId", item.CompId);
            StartActivity(intent);
        }

        /// <summary>
        /// True shows the list and the filter bar and hides the empty state; false does the
        /// reverse. The spinner uses Invisible when hidden, while the bar around it uses Gone.
        /// </summary>
        void ToggleData(bool available)
        {
            if (available)
            {
                list.Visibility = ViewStates.Visible;
                noData.Visibility = ViewStates.Gone;
                dropDown.Visibility = ViewStates.Visible;
                spinner.Visibility = ViewStates.Visible;
            }
            else
            {
                list.Visibility = ViewStates.Gone;
                noData.Visibility = ViewStates.Visible;
                dropDown.Visibility = ViewStates.Gone;
                spinner.Visibility = ViewStates.Invisible;
            }
        }
    }
}
