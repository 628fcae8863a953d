/*
 * Shows a feed of NewsItem entries in an Android list and lets the screen narrow it to one
 * NewsItemType. Two lists are kept: items holds the full feed, and filterItems holds what is
 * shown. Count, the indexer and GetView read only filterItems, while Filter and Reset rebuild it
 * from items and call NotifyDataSetChanged to redraw. GetView recycles rows, clears their text and
 * then fills the title, subtitle, a relative or calendar date, an optional info badge and a
 * type-specific icon. Media items instead get a strip of thumbnails that open MediaDetailScreen
 * with the media URL when tapped.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.Droid.Screens.Feed;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;

namespace SybeDex.Droid.Adapters
{

    public class FeedAdapter : BaseAdapter<NewsItem>
    {
        /// <summary>
        /// The full feed as passed in. Filter and Reset read from it and do not change it.
        /// </summary>
        List<NewsItem> items;
        List<NewsItem> filterItems;
        private readonly Activity context;

        public FeedAdapter(Activity context, List<NewsItem> items)
        {
            this.context = context;
            this.items = items;

            // filterItems starts as the same list instance as items, so until Filter or Reset
            // runs, changes to the caller's list show up here too.
            this.filterItems = items;
        }

        /// <summary>
        /// Indexes the shown, filtered list, so index 0 is the first matching item, not the first
        /// item of the feed.
        /// </summary>
        public override NewsItem this[int index] {
            get {
                return filterItems[index];
            }
        }

        /// <summary>
        /// Copies items into a new list instead of sharing it, so the shown list and the full feed
        /// are separate instances again.
        /// </summary>
        public void Reset () {

            this.filterItems = new List<NewsItem>(this.items);
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Keeps the items whose Type equals type, in feed order. If none match, the list is empty
        /// and Count becomes zero. Example: for a feed of Rss, Twitter, Rss,
        /// Filter(NewsItemType.Rss) shows two rows.
        /// </summary>
        public void Filter (NewsItemType type ) {

            this.filterItems = new List<NewsItem>();

            foreach (NewsItem item in this.items) {

                if (item.Type == type) {
                    this.filterItems.Add(item);        
                }
            }

            this.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                return this.filterItems.Count;
            }
        }


        /// <summary>
        /// Reuses convertView when its Tag holds a MyViewHolder. Otherwise it inflates a FeedItem
        /// row and looks up all its child views once into the holder.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            MyViewHolder holder = null;

            View view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                var inflater = Android.Views.LayoutInflater.From(context);

                view = inflater.Inflate(Resource.Layout.FeedItem, parent, false);

                holder.TopLine = view.FindViewById<LinearLayout>(Resource.Id.topLine);

                holder.Icon = view.FindViewById<ImageView>(Resource.Id.icon);
                holder.IconBackground = view.FindViewById<ImageView>(Resource.Id.iconBackground);

                holder.Title = view.FindViewById<TextView>(Resource.Id.title);
                holder.Text = view.FindViewById<TextView>(Resource.Id.text);

                holder.ScoreView = view.FindViewById<LinearLayout>(Resource.Id.score);
                holder.Score = view.FindViewById<TextView>(Resource.Id.scoreText);

                holder.DateView = view.FindViewById<TextView>(Resource.Id.dateText);

                holder.MediaView = view.FindViewById<LinearLayout>(Resource.Id.mediaContainer);

                holder.DefaultView = view.FindViewById<LinearLayout>(Resource.Id.topContainer);


                view.Tag = holder;
            }

            //fill in your items
            holder.Title.Text = "";
            // Together with the title above, these blanks are needed because a recycled row still
            // shows the previous item's text, and the fills below only write fields whose source
            // is non-empty.
            holder.Text.Text = "";
            holder.DateView.Text = "";
            holder.Score.Text = "";

            // The first row hides TopLine with Invisible rather than Gone, so the line keeps its
            // layout space and the first row is the same height as the others.
            holder.TopLine.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;

            // Here odd rows are tinted and even rows are transparent, the reverse of the other
            // list adapters.
            if (position % 2 == 1)
            {
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }
            else
            {
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }

            if (!string.IsNullOrEmpty(filterItems[position].Title))
            {
                holder.Title.Text = filterItems[position].Title.ToUpper();
            }

            holder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal);

            if (!string.IsNullOrEmpty(filterItems[position].SubTitle))
            {
                holder.Text.Text = filterItems[position].SubTitle;
            }

            holder.Text.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.DateView.SetTypeface(App.Medium, TypefaceStyle.Normal);

            // Calendar days are compared by formatting both times as yyyyMMdd. A same-day item
            // shows elapsed time: posted at 10:00 and viewed at 10:42 gives 42min. Viewed at
            // 12:40, it is 2.67 hours, which rounds to 3 and shows as 3u. Items from other days
            // show the day and short month in upper case.
            if (DateTime.Now.ToString("yyyyMMdd") == filterItems[position].Date.ToString("yyyyMMdd"))
            {
                TimeSpan diff = DateTime.Now - filterItems[position].Date;

                if (diff.TotalMinutes < 60)
                {
                    holder.DateView.Text = Math.Round(diff.TotalMinutes, 0) + "min";
                }
                else
                {
                    holder.DateView.Text = Math.Round(diff.TotalHours, 0) + "u";
                }
            }
            else
            {
                holder.DateView.Text = (filterItems[position].Date.ToString("dd MMM")).ToUpper();
            }

            // The badge is hidden by default and shown only when Info has text, so a recycled row
            // does not keep the previous item's badge.
            holder.ScoreView.Visibility = ViewStates.Gone;
            holder.Score.SetTypeface(App.Bold, TypefaceStyle.Normal);

            if (!string.IsNullOrEmpty(filterItems[position].Info))
            {
                holder.ScoreView.Visibility = ViewStates.Visible;
                holder.Score.Text = filterItems[position].Info;
            }

            // Both containers start hidden, and each case below turns on the one it uses.
            holder.DefaultView.Visibility = ViewStates.Gone;
            holder.MediaView.Visibility = ViewStates.Gone;

            switch (filterItems[position].Type)
            {

                case NewsItemType.Facebook:

                    // SrcAtop tints only the pixels the background drawable already draws,
                    // recolouring its shape with the network colour, and the matching icon is
                    // swapped in.
                    holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_fb), PorterDuff.Mode.SrcAtop);
                    holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_fb, null));

                    holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;

                    break;

                case NewsItemType.Rss:

                    holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_news), PorterDuff.Mode.SrcAtop);
                    holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_news, null));

                    holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;

                case NewsItemType.Match:

                    holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_matches), PorterDuff.Mode.SrcAtop);

                    holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_matches, null));

                    holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;

                case NewsItemType.Twitter:

                    holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_tw), PorterDuff.Mode.SrcAtop);
                    holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_tw, null));

                    holder.DefaultView.Visibility = ViewStates.Visible;
                    holder.MediaView.Visibility = ViewStates.Gone;
                    break;

                case NewsItemType.MediaPhoto:
                case NewsItemType.MediaVideo:

                    // Photo and video share one case and differ only in the icon and its
                    // background colour.
                    if (filterItems[position].Type == NewsItemType.MediaVideo)
                    {
                        holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_video), PorterDuff.Mode.SrcAtop);
                        holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_video, null));
                    }
                    else 
                    {
                        holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_network_photo), PorterDuff.Mode.SrcAtop);
                        holder.Icon.SetImageDrawable(Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(view.Resources, Resource.Drawable.ic_network_photo, null));
                    }

                    // Removes the thumbnails from the previous bind before adding one per Media
                    // entry, so a recycled row never shows another item's media.
                    holder.MediaView.RemoveAllViews();

                    foreach (Media media in filterItems[position].Media) {

                        System.Console.WriteLine(media.UrlThumb);

                        // Each thumbnail is 45 by 30 dp, converted to pixels by AppUtils.DpToPx.
                        var thumbParams = new LinearLayout.LayoutParams(AppUtils.DpToPx(45), AppUtils.DpToPx(30));
                        LinearLayout thumb = Android.Views.View.Inflate(context, Resource.Layout.MediaThumb, null) as LinearLayout;
                        thumb.LayoutParameters = thumbParams;

                        holder.MediaView.AddView(thumb);

                        // Removing the handler before adding it leaves exactly one handler on the
                        // thumb. The full Url travels in Tag for showMediaDetail, while only
                        // UrlThumb is loaded into the image.
                        thumb.Click -= showMediaDetail;
                        thumb.Click += showMediaDetail;
                        thumb.Tag = media.Url;

                        ImageView thumbImage = thumb.FindViewById<ImageView>(Resource.Id.thumbImage);

                        // Picasso loads the thumbnail in the background and scales it to fit
                        // inside the image view. With no thumbnail URL, the image keeps whatever
                        // the MediaThumb layout supplies.
                        if (!string.IsNullOrEmpty(media.UrlThumb))
                        {
                            Picasso.With(context).Load(media.UrlThumb).Fit().CenterInside().Into(thumbImage);
                        }
                    }

                    holder.DefaultView.Visibility = ViewStates.Gone;
                    holder.MediaView.Visibility = ViewStates.Visible;
                    break;

                // Types without a case leave both containers hidden and the icon as the row last
                // had it.
                default:
                    break;
            }

            return view;
        }

        /// <summary>
        /// Reads the URL stored in the tapped thumb's Tag and opens MediaDetailScreen with it under
        /// the url extra.
        /// </summary>
        void showMediaDetail(object sender, EventArgs e)
        {
            string url = (sender as LinearLayout).Tag.ToString();

            Intent intent = new Intent(context, typeof(MediaDetailScreen));
            intent.PutExtra("url", url);
            context.StartActivity(intent);
        }

        /// <summary>
        /// Holds a row's looked-up child views in its Tag, so GetView searches the layout only when
        /// it inflates a new row.
        /// </summary>
        class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public TextView Text { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public LinearLayout TopLine { get; set; }
            public LinearLayout ScoreView { get; set; }
            public TextView Score { get; set; }
            public TextView DateView { get; set; }
            public LinearLayout DefaultView { get; set; }
            public LinearLayout MediaView { get; set; }
        }
    }
}
