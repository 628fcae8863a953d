/*
 * Feeds a list of matches into a sticky-header list and indexes it into sections. The constructor
 * and Restore scan the items for the positions where Date changes, giving sectionIndices, and
 * build one label per section in sectionDatesLang. The ISectionIndexer methods use those two
 * arrays to map between sections and positions. GetView inflates a match row and fills in names,
 * state text, tinted icon backgrounds and Picasso-loaded logos. GetHeaderView shows the row's
 * date. Header ids group rows by calendar day, while sections split on any change of the full Date
 * value, time included.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using Java.Lang;
using SybeDex.BL;
using Square.Picasso;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Adapters.Team
{
    public class TeamMatchesAdapter : BaseAdapter<MatchBase>, IStickyListHeadersAdapter, ISectionIndexer
    {
        /// <summary>
        /// Held by reference to the caller's list, so after the caller changes it, Restore must run
        /// to rebuild the sections.
        /// </summary>
        private readonly List<MatchBase> items;
        private readonly Activity context;
        private LayoutInflater inflater;
        /// <summary>
        /// Ascending start positions of each run of equal Date values; the first entry is always 0
        /// unless Clear emptied it.
        /// </summary>
        private int[] sectionIndices;
        /// <summary>
        /// One label per section, parallel to sectionIndices, returned as-is by GetSections.
        /// </summary>
        private Java.Lang.Object[] sectionDatesLang;

        /// <summary>
        /// Reuses the holder kept in convertView.Tag. If both convertView and parent are null,
        /// nothing is inflated and null is returned.
        /// </summary>
        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            HeaderViewHolder holder;

            if (convertView == null)
            {
                holder = new HeaderViewHolder();

                if (parent != null)
                {
                    convertView = inflater.Inflate(Resource.Layout.itemMatchHeader, parent, false);

                    if (convertView != null)
                    {
                        holder.Title = convertView.FindViewById<TextView>(Resource.Id.txtHeaderTitle);
                    }

                    // Storing the holder in Tag lets the reuse branch below find it again without
                    // new FindViewById calls.
                    convertView.Tag = holder;
                }
            }
            else
            {
                holder = convertView.Tag as HeaderViewHolder;
            }
            if (holder != null && holder.Title != null)
            {
                // The title is the row's date, formatted by ToStringNL with "D" and uppercased; an
                // empty list or a null item leaves the text as it was.
                if (items.Count > 0 && items[position] != null)
                    holder.Title.Text = items[position].Date.ToStringNL("D").ToUpper();
                
                holder.Title.SetTypeface(App.Bold, TypefaceStyle.Normal);
            }
            return convertView;
        }

        /// <summary>
        /// Drops the time of day, so every match on one day shares an id and one header. For
        /// example, 14:30 and 19:00 on the same date give the same Ticks.
        /// </summary>
        public long GetHeaderId(int position)
        {
            DateTime date = new DateTime(items[position].Date.Year, items[position].Date.Month, items[position].Date.Day);
            return date.Ticks;
        }

        /// <summary>
        /// Clamps an out-of-range section to the first or last entry before indexing.
        /// </summary>
        public int GetPositionForSection(int section)
        {
            if (section >= sectionIndices.Length)
                section = sectionIndices.Length - 1;
            else if (section < 0)
                section = 0;
            return sectionIndices[section];
        }

        /// <summary>
        /// Returns the section before the first start that lies past position. With indices
        /// [0,3,7], position 5 stops at 7 (i=2) and returns 1, and position 0 stops at 3 and
        /// returns 0. Position 9 passes every start and gets the last section, 2.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                if (position < sectionIndices[i])
                {
                    return (i - 1);
                }
            }
            return sectionIndices.Length - 1;
        }

        public Java.Lang.Object[] GetSections()
        {
            return sectionDatesLang;
        }

        /// <summary>
        /// Empties only the section arrays; items and Count are left alone.
        /// </summary>
        public void Clear()
        {
            sectionIndices = new int[0];
            sectionDatesLang = new Java.Lang.Object[0];
            NotifyDataSetChanged();
        }

        /// <summary>
        /// For each section, records its first item's Date and stores that Date's time string in
        /// sectionDatesLang.
        /// </summary>
        private DateTime[] GetStartingDates()
        {
            DateTime[] dates = new DateTime[sectionIndices.Length];
            sectionDatesLang = new Java.Lang.Object[sectionIndices.Length];
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                dates[i] = items[sectionIndices[i]].Date;
                // The string is converted implicitly to a Java.Lang.Object so the array can be
                // handed to Java.
                sectionDatesLang[i] = items[sectionIndices[i]].Date.ToLongTimeString();
            }
            return dates;
        }

        /// <summary>
        /// Requires at least one item, because items[0] is read unconditionally. Dates
        /// [A,A,B,B,B,C] give [0,2,5]; the comparison uses the full DateTime, time included.
        /// </summary>
        private int[] GetSectionIndices()
        {
            List<int> sectionIndices = new List<int>();
            DateTime lastDate = items[0].Date;
            sectionIndices.Add(0);
            for (int i = 1; i < items.Count; i++)
            {
                if (items[i].Date != lastDate)
                {
                    lastDate = items[i].Date;
                    sectionIndices.Add(i);
                }
            }
            int[] sections = new int[sectionIndices.Count];
            for (int i = 0; i < sectionIndices.Count; i++)
            {
                sections[i] = sectionIndices[i];
            }

            return sections;
        }

        /// <summary>
        /// Rebuilds indices before labels, because GetStartingDates reads sectionIndices. It then
        /// asks the list to redraw.
        /// </summary>
        public void Restore()
        {
            sectionIndices = GetSectionIndices();
            GetStartingDates();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// With indices [0,3,7], position 5 maps to section 1, whose start is 3.
        /// </summary>
        public int GetSectionStart(int itemPosition)
        {
            var section = GetSectionForPosition(itemPosition);
            return GetPositionForSection(section);
        }

        /// <summary>
        /// Sections are computed right away, so an empty list throws here.
        /// </summary>
        public TeamMatchesAdapter(Activity context, List<MatchBase> items)
        {
            this.context = context;
            this.items = items;
            inflater =
                LayoutInflater.FromContext(context);
            sectionIndices = GetSectionIndices();
            GetStartingDates();
        }

        public override MatchBase this[int index] => items[index];

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, rather than the match; use the
        /// indexer to get the MatchBase.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count => items.Count;

        /// <summary>
        /// Derives from Java.Lang.Object so that it can be stored in View.Tag.
        /// </summary>
        public class HeaderViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }
        public class ViewHolder : Java.Lang.Object
        {
            public TextView Text { get; set; }
        }

        private class MyViewHolder : Java.Lang.Object
        {
            public TextView HomeTitle { get; set; }
            public TextView AwayTitle { get; set; }
            public ImageView HomeIcon { get; set; }
            public ImageView AwayIcon { get; set; }
            public ImageView HomeIconBackground { get; set; }
            public ImageView AwayIconBackground { get; set; }
            public ImageView HomeInner { get; set; }
            public ImageView AwayInner { get; set; }
            public TextView Info { get; set; }
        }

        /// <summary>
        /// Takes the holder from convertView's Tag when it has one. Whenever parent is given, a
        /// fresh row is inflated anyway, and the holder's fields are pointed at that new row's
        /// children.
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
            }

            // Without a parent, convertView is returned and filled as it is, and it may be null.
            if (parent != null)
            {
                view = LayoutInflater.From(context).Inflate(Resource.Layout.itemMatch, parent, false);

                if (view != null)
                {
                    holder.HomeTitle = view.FindViewById<TextView>(Resource.Id.homeTitle);
                    holder.AwayTitle = view.FindViewById<TextView>(Resource.Id.awayTitle);
                    holder.Info = view.FindViewById<TextView>(Resource.Id.matchInfo);
                    holder.HomeIcon = view.FindViewById<ImageView>(Resource.Id.homeIcon);
                    holder.AwayIcon = view.FindViewById<ImageView>(Resource.Id.awayIcon);
                    holder.HomeIconBackground = view.FindViewById<ImageView>(Resource.Id.homeIconBackground);
                    holder.AwayIconBackground = view.FindViewById<ImageView>(Resource.Id.awayIconBackground);
                    holder.HomeInner = view.FindViewById<ImageView>(Resource.Id.homeIconInner);
                    holder.AwayInner = view.FindViewById<ImageView>(Resource.Id.awayIconInner);
                    view.Tag = holder;
                }
            }

            var match = items[position];

            // A null match returns the row without filling it.
            if (match == null || holder == null)
                return view;

            if (holder.HomeTitle != null)
            {
                holder.HomeTitle.Text = match.ThuisClub;
                holder.HomeTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
            }
            if (holder.AwayTitle != null)
            {
                holder.AwayTitle.Text = match.UitClub;
                holder.AwayTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
            }
            if (holder.Info != null)
            {
                holder.Info.Text = match.StateText;
                holder.Info.SetTypeface(App.Bold, TypefaceStyle.Normal);
            }

            // Both sides first get the default icon colours (home_icon_bg and home_icon_inner),
            // and then only the club's own side is recoloured below.
            if (holder.HomeIconBackground != null)
                holder.HomeIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.home_icon_bg), PorterDuff.Mode.SrcAtop);
            if (holder.HomeInner != null)
                holder.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.home_icon_inner), PorterDuff.Mode.SrcAtop);
            if (holder.AwayIconBackground != null)
                holder.AwayIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.home_icon_bg), PorterDuff.Mode.SrcAtop);
            if (holder.AwayInner != null)
                holder.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.home_icon_inner), PorterDuff.Mode.SrcAtop);

            // If both teams belong to the club, only the home side gets App.Color.
            if (match.ThuisTeamIsOfClub)
            {
                if (holder.HomeIconBackground != null)
                    holder.HomeIconBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }
            else if (match.UitTeamIsOfClub)
            {
                if (holder.AwayIconBackground != null)
                    holder.AwayIconBackground.Background.SetColorFilter(Android.Graphics.Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }


            // Logos load asynchronously and are scaled to fit inside the icon; an empty logo URL
            // leaves the icon unchanged.
            if (!string.IsNullOrEmpty(match.ThuisLogo) && holder.HomeIcon != null)
            {
                Picasso.With(context).Load(match.ThuisLogo).Fit().CenterInside().Into(holder.HomeIcon);
            }
            if (!string.IsNullOrEmpty(match.UitLogo) && holder.AwayIcon != null)
            {
                Picasso.With(context).Load(match.UitLogo).Fit().CenterInside().Into(holder.AwayIcon);
            }

            // Alternates row shading: odd positions are transparent, and even positions get black
            // at alpha 0x05.
            if (position % 2 == 1)
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#00000000"));
            else
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#05000000"));

            return view;
        }
    }
}
