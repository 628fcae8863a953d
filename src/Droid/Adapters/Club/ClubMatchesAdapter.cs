/*
 * Feeds a sticky-header list of matches, grouped by their exact Date value, with alphabet-style
 * section indexing. Section state lives in two parallel arrays: sectionIndices holds the first
 * item position of each group and sectionDatesLang holds a label per group. GetSectionIndices must
 * run before GetStartingDates because the latter reads sectionIndices; the constructor and Restore
 * keep that order, and Clear empties both arrays. Header views and row views use separate holder
 * classes cached in each view's Tag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;
using Android.App;

namespace SybeDex.Droid.Adapters.Club
{
	using Match = SybeDex.BL.Match;
	public class ClubMatchesAdapter : BaseAdapter<Match>, IStickyListHeadersAdapter, IListAdapter, ISectionIndexer
    {
        readonly List<Match> items;
        readonly Activity context;

        private LayoutInflater inflater;

        /// <summary>
        /// First item position of each run of equal dates, ascending; for dates [A, A, B, C, C] it
        /// is [0, 2, 3].
        /// </summary>
        private int[] sectionIndices;
        /// <summary>
        /// One label per section, parallel to sectionIndices, returned to the list by GetSections.
        /// </summary>
        private Java.Lang.Object[] sectionDatesLang;

        public class HeaderViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }

        public class ViewHolder : Java.Lang.Object
        {
            public TextView Text { get; set; }
        }

        /// <summary>
        /// Header rows show the date of the item at the given position; the sticky list calls this
        /// once per group, using GetHeaderId to decide where groups begin.
        /// </summary>
        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            // Here we use HolderView pattern to improve performance. No need to call
            // FindViewById all the time when we scroll. Once the browsing ListView
            // reach a certain DateTime, it simply pick the view from the pool and
            // update it's content. 
            HeaderViewHolder holder = null;
            if (convertView == null)
            {
                holder = new HeaderViewHolder();
                convertView = inflater.Inflate(Resource.Layout.listview_header, parent, false);
                holder.Title = convertView.FindViewById<TextView>(Resource.Id.title);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as HeaderViewHolder;
            }

            // set header title
            // header title is the DateTime
            holder.Title.Text = items[position].Date.ToStringNL("D").ToUpper();
            // The header title is uppercased and drawn in the bold typeface.
            holder.Title.SetTypeface(App.Bold, TypefaceStyle.Normal);
            return convertView;
        }

        /// <summary>
        /// Items with identical Date values share a header; because Ticks includes the time of day,
        /// two matches on the same day at different times get separate headers.
        /// </summary>
        public long GetHeaderId(int position)
        {
            // return the DateTime as a long to indicate the group
            return items[position].Date.Ticks;
        }

        /// <summary>
        /// Clamps out-of-range sections to the nearest valid one; with sectionIndices [0, 2, 3] a
        /// request for section 5 becomes section 2 and returns 3, and section -1 becomes 0 and
        /// returns 0.
        /// </summary>
        public int GetPositionForSection(int section)
        {
            if (section >= sectionIndices.Length)
            {
                section = sectionIndices.Length - 1;
            }
            else if (section < 0)
            {
                section = 0;
            }
            return sectionIndices[section];
        }

        /// <summary>
        /// Returns the last section whose start is at or before position; with [0, 2, 3], position
        /// 1 stops at index 1 (1 &lt; 2) and yields 0, and position 4 never stops early and yields
        /// the last section, 2.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            for (int index = 0; index < sectionIndices.Length; index++)
            {
                if (position < sectionIndices[index])
                {
                    return index - 1;
                }
            }
            return sectionIndices.Length - 1;
        }

        /// <summary>
        /// Returns the labels built by GetStartingDates, one per section.
        /// </summary>
        public Java.Lang.Object[] GetSections()
        {
            return sectionDatesLang;
        }

        /// <summary>
        /// Empties only the section arrays, not the match list, then tells the list to redraw;
        /// Restore rebuilds them from the list.
        /// </summary>
        public void Clear()
        {
            sectionIndices = new int[0];
            sectionDatesLang = new Java.Lang.Object[0];
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Reads the first item of each section and stores its time of day, formatted by
        /// ToLongTimeString, as that section's label in sectionDatesLang; the section arrays are
        /// replaced, not appended to.
        /// </summary>
        private DateTime[] GetStartingDates()
        {
            DateTime[] startingDates = new DateTime[sectionIndices.Length];

            sectionDatesLang = new Java.Lang.Object[sectionIndices.Length];
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                startingDates[i] = items[sectionIndices[i]].Date;
                sectionDatesLang[i] = startingDates[i].ToLongTimeString();
            }

            return startingDates;
        }

        /// <summary>
        /// Walks the list once and records every position whose date differs from the one before
        /// it, so equal dates only group when they are adjacent. Requires at least one item, since
        /// items[0] is read before the loop.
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
            // Copies the list into a plain array for the section lookups.
            int[] sections = new int[sectionIndices.Count];
            for (int i = 0; i < sectionIndices.Count; i++)
            {
                sections[i] = sectionIndices[i];
            }
            return sections;
        }

        /// <summary>
        /// Recomputes sections from the current list; call it after the list changes or after
        /// Clear, before the list is drawn again.
        /// </summary>
        public void Restore()
        {
            sectionIndices = GetSectionIndices();
            GetStartingDates();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Maps a position to the first position of its group; with [0, 2, 3], position 4 gives
        /// section 2 and then start 3.
        /// </summary>
        public int GetSectionStart(int itemPosition)
        {
            return GetPositionForSection(GetSectionForPosition(itemPosition));
        }

        public ClubMatchesAdapter(Activity context, List<Match> items)
        {
            this.context = context;
            this.items = items;

            // The inflater is kept for header views; row views get their inflater from the context
            // on each call.
            inflater = LayoutInflater.FromContext(context);

            // now create the initial indices.  If this data source is dynamic, this step will need to be 
            // done every time the source array changes
            sectionIndices = GetSectionIndices();
            // Fills sectionDatesLang; it must follow the line above because it reads the new
            // sectionIndices.
            GetStartingDates();
        }

        public override Match this[int index]
        {
            get { return items[index]; }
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
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder myViewHolder = null;
            var itemView = convertView;

            if (itemView != null) myViewHolder = itemView.Tag as MyViewHolder;
            // A holder is taken from a recycled view when one is there, and otherwise created new.
            if (myViewHolder == null)
            {
                myViewHolder = new MyViewHolder();
            }

            // Whenever parent is present a fresh cell_listmatch row is inflated and all holder
            // fields are looked up again, replacing convertView; the recycled view and its holder
            // are only reused when parent is null.
            if (parent != null)
            {
                itemView = LayoutInflater.From(context).Inflate(Resource.Layout.cell_listmatch, parent, false);
                if (itemView != null)
                {
                    myViewHolder.HomeTitle = itemView.FindViewById<TextView>(Resource.Id.homename);
                    myViewHolder.AwayTitle = itemView.FindViewById<TextView>(Resource.Id.awayname);
                    myViewHolder.Info = itemView.FindViewById<TextView>(Resource.Id.info);
                    myViewHolder.HomeIcon = itemView.FindViewById<ImageView>(Resource.Id.homeicon);
                    myViewHolder.AwayIcon = itemView.FindViewById<ImageView>(Resource.Id.awayicon);
                    myViewHolder.HomeIconBackground = itemView.FindViewById<ImageView>(Resource.Id.homeiconbackground);
                    myViewHolder.AwayIconBackground = itemView.FindViewById<ImageView>(Resource.Id.awayiconbackground);
                    myViewHolder.HomeInner = itemView.FindViewById<ImageView>(Resource.Id.homeinner);
                    myViewHolder.AwayInner = itemView.FindViewById<ImageView>(Resource.Id.awayinner);
                    itemView.Tag = myViewHolder;
                }
            }

            var item = items[position];

            // Each child view is null-checked before use, so a layout that lacks one of the ids
            // simply leaves that part unset.
            if (item != null && myViewHolder != null)
            {
                if (myViewHolder.HomeTitle != null)
                {
                    myViewHolder.HomeTitle.Text = item.ThuisClub;
                    myViewHolder.HomeTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
                }
                if (myViewHolder.AwayTitle != null)
                {
                    myViewHolder.AwayTitle.Text = item.UitClub;
                    myViewHolder.AwayTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
                }
                if (myViewHolder.Info != null)
                {
                    myViewHolder.Info.Text = item.StateText;
                    myViewHolder.Info.SetTypeface(App.Bold, TypefaceStyle.Normal);
                }

                // Both icon backgrounds are reset to the light tint and the inner circles to the
                // dark tint before the club highlight below is applied.
                if (myViewHolder.HomeIconBackground != null)
                {
                    myViewHolder.HomeIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconLight), PorterDuff.Mode.SrcAtop);
                }
                if (myViewHolder.HomeInner != null)
                {
                    myViewHolder.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconDark), PorterDuff.Mode.SrcAtop);
                }
                if (myViewHolder.AwayIconBackground != null)
                {
                    myViewHolder.AwayIconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconLight), PorterDuff.Mode.SrcAtop);
                }
                if (myViewHolder.AwayInner != null)
                {
                    myViewHolder.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconDark), PorterDuff.Mode.SrcAtop);
                }
                // Only one side is highlighted with App.Color: the home side when the home team
                // belongs to the club, otherwise the away side when the away team does.
                if (item.ThuisTeamIsOfClub)
                {
                    myViewHolder.HomeIconBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
                }
                else if (item.UitTeamIsOfClub && myViewHolder.AwayIconBackground != null)
                {
                    myViewHolder.AwayIconBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
                }

                // Logos are loaded only when a URL is present, scaled to fit inside the icon view.
                if (!string.IsNullOrEmpty(item.ThuisLogo) && myViewHolder.HomeIcon != null)
                {
                    Picasso.With(context)
                            .Load(item.ThuisLogo)
                            .Fit()
                            .CenterInside()
                            .Into(myViewHolder.HomeIcon);
                }

                if (!string.IsNullOrEmpty(item.UitLogo) && myViewHolder.AwayIcon != null)
                {
                    Picasso.With(context)
                            .Load(item.UitLogo)
                            .Fit()
                            .CenterInside()
                            .Into(myViewHolder.AwayIcon);
                }

                if (itemView != null)
                {
                    // Odd and even positions get different backgrounds, giving alternating row
                    // shading.
                    if (position % 2 == 1)
                    {
                        itemView.SetBackgroundColor(Color.ParseColor("#00000000"));
                    }
                    else
                    {
                        itemView.SetBackgroundColor(Color.ParseColor("#05000000"));
                    }
                }
            }
            return itemView;
        }

        class MyViewHolder : Java.Lang.Object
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
    }
}
