/*
 * Binds MatchItem entries to a list of match rows. Each row shows the opponent's name and logo, a
 * home or away label, the date, the score or planned time, a ranking and up to four recent
 * results. The sticky-header interface is implemented with a single header id of 0, an empty
 * header view and one section, so rows are not split into visible groups. Rows are recycled
 * through a MyViewHolder kept in View.Tag, and GetView resets every visibility, text and color
 * filter it may change before it applies the current item. Update swaps in a new list and asks the
 * list to redraw.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Match;
using Square.Picasso;
using ActionBar = Android.Support.V7.App.ActionBar;

namespace SybeDex.Droid.Adapters.Team
{
    public class TeamSummaryAdapter : BaseAdapter<MatchItem>, IStickyListHeadersAdapter
    {
        /// <summary>
        /// Holds the row's views; Games lists GameOne to GameFour in that order so that results can
        /// be assigned by index.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public LinearLayout LeftDigitHolder { get; set; }
            public TextView LeftDigit { get; set; }
            public LinearLayout LeftDigitLine { get; set; }
            public LinearLayout RightDigitHolder { get; set; }
            public TextView RightDigit { get; set; }
            public LinearLayout RightDigitLine { get; set; }
            public LinearLayout CenterDigitHolder { get; set; }
            public TextView CenterDigit { get; set; }
            public LinearLayout CenterDigitLine { get; set; }
            public TextView HomeAway { get; set; }
            public TextView Date { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public ImageView Inner { get; set; }
            public LinearLayout TopLine { get; set; }
            public TextView Ranking { get; set; }
            public TextView GameOne { get; set; }
            public TextView GameTwo { get; set; }
            public TextView GameThree { get; set; }
            public TextView GameFour { get; set; }
            public List<TextView> Games { get; set; }
        }

        /// <summary>
        /// Not readonly, because Update replaces the whole list reference.
        /// </summary>
        private List<MatchItem> items;
        private readonly Activity context;

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            // Every row shares header id 0 and gets an empty View as its header, so no header
            // content is drawn.
            return new View(parent.Context);
        }

        public long GetHeaderId(int position)
        {
            return 0;
        }

        public TeamSummaryAdapter(Activity context, List<MatchItem> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Stores the given list reference without copying it and notifies the list, which then
        /// rebinds the visible rows through GetView.
        /// </summary>
        public void Update(List<MatchItem> items)
        {
            this.items = items;
            NotifyDataSetChanged();
        }

        public override MatchItem this[int index] => items[index];

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the row position, not the MatchItem; the indexer gives the item itself.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;

            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            // A fresh holder is built when there is no view to reuse or the view's Tag is not a
            // MyViewHolder.
            if (holder == null)
            {
                holder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.TeamSummary_Item, parent, false);
                holder.Title = view.FindViewById<TextView>(Resource.Id.Title);
                holder.HomeAway = view.FindViewById<TextView>(Resource.Id.TeamSummary_HomeAway);
                holder.Date = view.FindViewById<TextView>(Resource.Id.TeamSummary_Date);

                holder.LeftDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_LeftDigitHolder);
                holder.CenterDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_CenterDigitHolder);
                holder.RightDigitHolder = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_RightDigitHolder);

                holder.LeftDigit = view.FindViewById<TextView>(Resource.Id.TeamSummary_LeftDigit);
                holder.CenterDigit = view.FindViewById<TextView>(Resource.Id.TeamSummary_CenterDigit);
                holder.RightDigit = view.FindViewById<TextView>(Resource.Id.TeamSummary_RightDigit);

                holder.LeftDigitLine = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_LeftDigitLine);
                holder.CenterDigitLine = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_CenterDigitLine);
                holder.RightDigitLine = view.FindViewById<LinearLayout>(Resource.Id.TeamSummary_RightDigitLine);

                holder.Icon = view.FindViewById<ImageView>(Resource.Id.Icon);
                holder.IconBackground = view.FindViewById<ImageView>(Resource.Id.IconBackground);
                holder.Inner = view.FindViewById<ImageView>(Resource.Id.Inner);
                holder.TopLine = view.FindViewById<LinearLayout>(Resource.Id.TopLine);

                holder.Ranking = view.FindViewById<TextView>(Resource.Id.Ranking);
                holder.GameOne = view.FindViewById<TextView>(Resource.Id.GameOne);
                holder.GameTwo = view.FindViewById<TextView>(Resource.Id.GameTwo);
                holder.GameThree = view.FindViewById<TextView>(Resource.Id.GameThree);
                holder.GameFour = view.FindViewById<TextView>(Resource.Id.GameFour);
                // The order of this list fixes which slot shows which entry of Stats.Results:
                // index 0 is GameOne and index 3 is GameFour.
                holder.Games = new List<TextView>();
                holder.Games.Add(holder.GameOne);
                holder.Games.Add(holder.GameTwo);
                holder.Games.Add(holder.GameThree);
                holder.Games.Add(holder.GameFour);

                view.Tag = holder;
            }

            MatchItem item = items[position];
            string clubName;
            string logo;
            string homeaway;

            // The row describes the opponent. When ThuisTeamIsOfClub is set, the away side's name
            // and logo are used with "THUIS"; otherwise the home side's are used with "UIT". A
            // null or empty name becomes an empty title.
            if (item.MatchBase.ThuisTeamIsOfClub)
            {
                if (!string.IsNullOrEmpty(item.MatchBase.UitClub))
                    clubName = item.MatchBase.UitClub.ToUpper();
                else
                    clubName = "";

                logo = item.MatchBase.UitLogo;
                homeaway = "THUIS";
            }
            else
            {
                if (!string.IsNullOrEmpty(item.MatchBase.ThuisClub))
                    clubName = item.MatchBase.ThuisClub.ToUpper();
                else
                    clubName = "";

                logo = item.MatchBase.ThuisLogo;
                homeaway = "UIT";
            }

            holder.Title.Text = clubName;
            holder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal);

            holder.HomeAway.Text = homeaway;
            holder.HomeAway.SetTypeface(App.Medium, TypefaceStyle.Normal);

            // The date is formatted with the "dd MMM" pattern through ToStringNL and then
            // upper-cased, giving a day and an abbreviated month.
            holder.Date.Text = item.MatchBase.Date.ToStringNL("dd MMM").ToUpper();
            holder.Date.SetTypeface(App.Medium, TypefaceStyle.Normal);

            holder.Ranking.SetTypeface(App.Medium, TypefaceStyle.Normal);
            holder.Ranking.Background.SetAlpha(125);

            holder.GameOne.SetTypeface(App.Bold, TypefaceStyle.Normal);
            holder.GameTwo.SetTypeface(App.Bold, TypefaceStyle.Normal);
            holder.GameThree.SetTypeface(App.Bold, TypefaceStyle.Normal);
            holder.GameFour.SetTypeface(App.Bold, TypefaceStyle.Normal);

            // All four result slots are reset to "-", with no color filter, alpha 110 and Gone, so
            // a recycled row keeps none of its earlier results; only slots filled from
            // Stats.Results below reappear.
            foreach (var game in holder.Games)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
            }

            // Digit underlines start hidden; only a played result containing a hyphen makes one of
            // them visible again.
            holder.LeftDigitLine.Visibility = ViewStates.Invisible;
            holder.CenterDigitLine.Visibility = ViewStates.Invisible;
            holder.RightDigitLine.Visibility = ViewStates.Invisible;

            // Only the left and right lines get the App.Color tint; the center line is hidden here
            // and never made visible.
            holder.LeftDigitLine.SetBackgroundColor(Color.ParseColor(App.Color));
            holder.RightDigitLine.SetBackgroundColor(Color.ParseColor(App.Color));

            // Starts as a two-slot placeholder; it is read only when centerDigit stays false, and
            // by then it has been replaced by a Split result.
            string[] split = new string[2];
            bool centerDigit = false;
            //played game
            if (item.MatchBase.State == MatchState.Result && String.IsNullOrEmpty(item.MatchBase.Exception))
            {
                // A result text with a hyphen, such as "3-1", splits into "3" on the left and "1"
                // on the right with "-" between; only the first two parts are shown.
                if (item.MatchBase.StateText.Contains("-"))
                {
                    split = item.MatchBase.StateText.Split('-');
                    // The underline marks the club's own score: the left side when its team played
                    // at home, the right side when away.
                    if (item.MatchBase.ThuisTeamIsOfClub)
                    {
                        holder.LeftDigitLine.Visibility = ViewStates.Visible;
                        holder.RightDigitLine.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        holder.LeftDigitLine.Visibility = ViewStates.Invisible;
                        holder.RightDigitLine.Visibility = ViewStates.Visible;
                    }
                    holder.CenterDigit.Text = "-";
                }
                else
                {
                    // Result text without a hyphen is shown whole in the center digit, with both
                    // side holders hidden.
                    centerDigit = true;
                }
            }
            //planned game
            else
            {
                // Non-result states, and results with an Exception, expect a time such as "20:30",
                // shown as "20", ":" and "30"; text without a colon is shown whole in the center.
                if (item.MatchBase.StateText.Contains(":"))
                {
                    split = item.MatchBase.StateText.Split(':');
                    holder.CenterDigit.Text = ":";
                }
                else
                {
                    centerDigit = true;
                }
            }

            if (!centerDigit)
            {
                // The holders are made Visible again because a recycled row may have hidden them
                // through the centered case.
                holder.LeftDigitHolder.Visibility = ViewStates.Visible;
                holder.RightDigitHolder.Visibility = ViewStates.Visible;
                holder.LeftDigit.Text = split[0];
                holder.RightDigit.Text = split[1];
            }
            else
            {
                // Gone rather than Invisible lets the center digit take the freed space.
                holder.LeftDigitHolder.Visibility = ViewStates.Gone;
                holder.RightDigitHolder.Visibility = ViewStates.Gone;
                holder.CenterDigit.Text = item.MatchBase.StateText;
            }

            holder.LeftDigit.SetTypeface(App.Bold, TypefaceStyle.Normal);
            holder.CenterDigit.SetTypeface(App.Bold, TypefaceStyle.Normal);
            holder.RightDigit.SetTypeface(App.Bold, TypefaceStyle.Normal);

            // Ranking is made visible first, then hidden when Stats reports 0; any other value is
            // shown as a number.
            holder.Ranking.Visibility = ViewStates.Visible;
            if (item.Stats != null)
            {
                if (item.Stats.Ranking == 0)
                {
                    holder.Ranking.Text = "-";
                    holder.Ranking.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.Ranking.Text = item.Stats.Ranking.ToString();
                }

                // Each result fills the Games slot at its own index: Winst gives "W" with the Win
                // color, Gelijk gives "G" with the Draw color, and anything else gives "V" with
                // the Loss color. Each filled slot becomes opaque at alpha 255.
                if (item.Stats.Results.Count > 0)
                {
                    for (int i = 0; i < item.Stats.Results.Count; i++)
                    {
                        var result = item.Stats.Results[i];
                        if (result == MatchResult.Winst)
                        {
                            holder.Games[i].Text = "W";
                            holder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Win), PorterDuff.Mode.SrcAtop);
                            holder.Games[i].Visibility = ViewStates.Visible;
                        }
                        else if (result == MatchResult.Gelijk)
                        {
                            holder.Games[i].Text = "G";
                            holder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Draw), PorterDuff.Mode.SrcAtop);
                            holder.Games[i].Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.Games[i].Text = "V";
                            holder.Games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.Loss), PorterDuff.Mode.SrcAtop);
                            holder.Games[i].Visibility = ViewStates.Visible;
                        }
                        holder.Games[i].Background.SetAlpha(255);
                    }
                }
                else
                {
                    // An empty Results list only writes a console line; the slots stay hidden from
                    // the reset above.
                    Console.WriteLine("NO RESULTS");
                }
            }

            // The top divider is shown on every row except the first, where it is made Invisible.
            holder.TopLine.Visibility = ViewStates.Visible;

            if (position == 0)
                holder.TopLine.Visibility = ViewStates.Invisible;

            // Both icon filters are set on every bind, so colours from a recycled row do not carry
            // over.
            holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.ItemBackground), PorterDuff.Mode.SrcAtop);
            holder.Inner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.ItemIconBackground), PorterDuff.Mode.SrcAtop);

            // Without a logo, any pending Picasso load into this recycled ImageView is cancelled
            // and the image cleared, so another row's logo cannot appear.
            if (!string.IsNullOrEmpty(logo))
            {
                Picasso.With(context)
                .Load(logo)
                .Fit()
                .CenterInside()
                .Into(holder.Icon);
            }
            else
            {
                Picasso.With(context).CancelRequest(holder.Icon);
                holder.Icon.SetImageDrawable(null);
            }

            // Alternating stripes: odd positions are fully transparent, and even positions get
            // black at alpha 0x05, a faint shade.
            if (position % 2 == 1)
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            else
                view.SetBackgroundColor(Color.ParseColor("#05000000"));

            return view;
        }
        /// <summary>
        /// There is a single section: every section maps to row 0, every row maps to section 0, and
        /// GetSections returns no labels.
        /// </summary>
        public int GetPositionForSection(int section)
        {
            return 0;
        }

        public int GetSectionForPosition(int position)
        {
            return 0;
        }

        public Java.Lang.Object[] GetSections()
        {
            return new Java.Lang.Object[0];
        }
    }
}
