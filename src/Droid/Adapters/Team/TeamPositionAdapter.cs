/*
 * Binds a list of Ranking rows to a sticky-header list. Each Ranking becomes one standings row,
 * and a header row with translated column titles sits above each group. Rows are grouped by the id
 * from GetHeaderId. The constructor and Restore fill sectionIndices with the start index of each
 * run of equal Periode values, and GetSectionForPosition, GetPositionForSection and
 * GetSectionStart search that array. Header and row views are recycled through holders kept in
 * View.Tag, so every bind sets each text, typeface and filter again instead of relying on what a
 * reused view last showed.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using Java.Lang;
using SybeDex.BL;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;
using Object = Java.Lang.Object;

namespace SybeDex.Droid.Adapters.Team
{
    /// <summary>
    /// Serves standings rows through BaseAdapter and pinned headers through
    /// IStickyListHeadersAdapter, whose GetHeaderView and GetHeaderId drive the header rows.
    /// </summary>
    public class TeamPositionAdapter : BaseAdapter<Ranking>, IStickyListHeadersAdapter
    {
        /// <summary>
        /// Caches the header's column-title views; it derives from Java.Lang.Object so it can be
        /// stored in View.Tag and read back when the header view is reused.
        /// </summary>
        public class HeaderViewHolder : Object
        {
            public TextView Title { get; set; }
            public TextView Position { get; set; }
            public TextView Played { get; set; }
            public TextView Won { get; set; }
            public TextView Draws { get; set; }
            public TextView Lost { get; set; }
            public TextView Points { get; set; }
            public TextView Goals { get; set; }
            public TextView Minus { get; set; }
        }

        /// <summary>
        /// Per-row cache of the standings cells, kept in the row view's Tag so the FindViewById
        /// lookups run only when a row is first inflated.
        /// </summary>
        private class MyViewHolder : Object
        {
            public TextView Title { get; set; }
            public TextView Ranking { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public ImageView Inner { get; set; }
            public TextView Played { get; set; }
            public TextView Won { get; set; }
            public TextView Draws { get; set; }
            public TextView Lost { get; set; }
            public TextView Points { get; set; }
            public TextView Goals { get; set; }
            public TextView Minus { get; set; }
        }

        /// <summary>
        /// Rankings in display order; a new section starts at each change of Periode, so rows of
        /// the same Periode must sit next to each other to form one section.
        /// </summary>
        private readonly List<Ranking> items;
        private readonly Activity context;
        private readonly LayoutInflater inflater;

        /// <summary>
        /// Ascending start index of each Periode run, always beginning with 0; for example, periods
        /// A, A, B, B, B, C give {0, 2, 5}.
        /// </summary>
        private int[] sectionIndices;
        /// <summary>
        /// Per-section labels returned by GetSections; GetStartingPeriods fills it with the Periode
        /// at each section start, and Clear replaces it with an empty array.
        /// </summary>
        private Object[] sectionPeriodsLang;

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            HeaderViewHolder holder;
            // A null convertView means there is no header to reuse, so the layout is inflated and
            // its views are looked up once; otherwise the holder stored in Tag is reused.
            if (convertView == null)
            {
                holder = new HeaderViewHolder();
                convertView = inflater.Inflate(Resource.Layout.Header_X_T, parent, false);
                holder.Title = convertView.FindViewById<TextView>(Resource.Id.Title);
                holder.Position = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Position);
                holder.Played = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Played);
                holder.Won = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Wins);
                holder.Draws = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Draws);
                holder.Lost = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Loss);
                holder.Points = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Points);
                holder.Goals = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Goals);
                holder.Minus = convertView.FindViewById<TextView>(Resource.Id.StandDetails_Minus);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as HeaderViewHolder;
            }

            // The title shows the Periode of the row the header belongs to, in upper case; the
            // column labels below are translated again on every call.
            holder.Title.Text = items[position].Periode.ToUpper();
            holder.Title.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Position.Text = "stand_stand".Translate();
            holder.Played.Text = "stand_gespeeld".Translate();
            holder.Won.Text = "stand_gewonnen".Translate();
            holder.Draws.Text = "stand_gelijk".Translate();
            holder.Lost.Text = "stand_verloren".Translate();
            holder.Points.Text = "stand_punten".Translate();
            holder.Goals.Text = "stand_doelpunten".Translate();
            holder.Minus.Text = "stand_puntenmindering".Translate();

            holder.Position.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Played.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Won.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Draws.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Lost.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Points.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Goals.SetTypeface(App.Regular, TypefaceStyle.Normal);
            holder.Minus.SetTypeface(App.Regular, TypefaceStyle.Normal);

            return convertView;
        }

        public long GetHeaderId(int position)
        {
            // The header id is the character code of the last character of Periode, so
            // neighbouring rows whose Periode ends in the same character share one header.
            return items[position].Periode[items[position].Periode.Length-1];
        }

        public TeamPositionAdapter(Activity context, List<Ranking> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
            // Sections are computed once from the initial list; Restore must be called to
            // recompute them after the contents of items change.
            sectionIndices = GetSectionIndices();
        }

        public override Ranking this[int index] => items[index];

        /// <summary>
        /// Both the id and the item object are just the row position; the indexer is the way to
        /// reach the Ranking itself.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Object GetItem(int position)
        {
            return position;
        }

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;

            // A reused view is trusted only if its Tag is a MyViewHolder; anything else falls
            // through to a fresh inflation.
            var view = convertView;
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.TeamPosition_Item, parent, false);
                holder.Title = view.FindViewById<TextView>(Resource.Id.Title);
                holder.Ranking = view.FindViewById<TextView>(Resource.Id.TeamPosition_Ranking);
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.Icon);
                holder.IconBackground = view.FindViewById<ImageView>(Resource.Id.IconBackground);
                holder.Inner = view.FindViewById<ImageView>(Resource.Id.Inner);
                holder.Played = view.FindViewById<TextView>(Resource.Id.TeamPosition_Played);
                holder.Won = view.FindViewById<TextView>(Resource.Id.TeamPosition_Won);
                holder.Draws = view.FindViewById<TextView>(Resource.Id.TeamPosition_Draws);
                holder.Lost = view.FindViewById<TextView>(Resource.Id.TeamPosition_Lost);
                holder.Points = view.FindViewById<TextView>(Resource.Id.TeamPosition_Points);
                holder.Goals = view.FindViewById<TextView>(Resource.Id.TeamPosition_Goals);
                holder.Minus = view.FindViewById<TextView>(Resource.Id.TeamPosition_Minus);

                view.Tag = holder;
            }

            Ranking item = items[position];

            holder.Title.Text = item.Naam;
            holder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal);

            holder.Ranking.SetTypeface(App.Medium, TypefaceStyle.Normal);
            // An alpha of 125 out of 255 makes the rank cell background about half transparent;
            // below, played and points use 255 (opaque) and the other stat cells use 125.
            holder.Ranking.Background.SetAlpha(125);

            // Both color filters are set on every bind before the IsOfClub check, so a recycled
            // view that showed the club colour is reset for other rows.
            holder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.ItemBackground), PorterDuff.Mode.SrcAtop);
            holder.Inner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.ItemIconBackground), PorterDuff.Mode.SrcAtop);

            if (item.IsOfClub)
            {
                // For rows with IsOfClub, the icon background is tinted with App.Color, which is
                // parsed here as a color string.
                holder.IconBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }

            //set stats
            holder.Ranking.Text = item.Positie.ToString();

            holder.Played.Text = item.Gespeeld.ToString();
            holder.Played.Background.SetAlpha(255);
            holder.Played.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Won.Text = item.Gewonnen.ToString();
            holder.Won.Background.SetAlpha(125);
            holder.Won.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Draws.Text = item.Gelijk.ToString();
            holder.Draws.Background.SetAlpha(125);
            holder.Draws.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Lost.Text = item.Verloren.ToString();
            holder.Lost.Background.SetAlpha(125);
            holder.Lost.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Points.Text = item.Punten.ToString();
            holder.Points.Background.SetAlpha(255);
            holder.Points.SetTypeface(App.Bold, TypefaceStyle.Normal);

            // DoelpuntenVoor and DoelpuntenTegen are joined with a hyphen; for example, 34 and 12
            // give "34-12".
            holder.Goals.Text = item.DoelpuntenVoor + "-" + item.DoelpuntenTegen;
            holder.Goals.Background.SetAlpha(125);
            holder.Goals.SetTypeface(App.Bold, TypefaceStyle.Normal);

            holder.Minus.Text = item.PuntenMindering.ToString();
            holder.Minus.Background.SetAlpha(125);
            holder.Minus.SetTypeface(App.Bold, TypefaceStyle.Normal);

            // Invisible rather than Gone keeps the cell's space so the columns line up; the value
            // is shown only when PuntenMindering is below zero.
            holder.Minus.Visibility = ViewStates.Invisible;
            if (item.PuntenMindering < 0)
                holder.Minus.Visibility = ViewStates.Visible;

            // Without a logo, any pending Picasso load into this recycled ImageView is cancelled
            // and the image is cleared, so an earlier row's logo cannot land here.
            if (!string.IsNullOrEmpty(item.Logo))
            {
                Picasso.With(context)
                .Load(item.Logo)
                .Fit()
                .CenterInside()
                .Into(holder.Icon);
            }
            else
            {
                Picasso.With(context).CancelRequest(holder.Icon);
                holder.Icon.SetImageDrawable(null);
            }

            // Alternating stripes: odd positions get a fully transparent background, and even
            // positions get black at alpha 0x05, a faint shade.
            if (position % 2 == 1)
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            else
                view.SetBackgroundColor(Color.ParseColor("#05000000"));

            return view;
        }

        public void Clear()
        {
            // Only the section arrays are emptied; items and Count stay as they were, and Restore
            // rebuilds the indices from items.
            sectionIndices = new int[0];
            sectionPeriodsLang = new Object[0];
            NotifyDataSetChanged();
        }

        private string[] GetStartingPeriods()
        {
            var result = new string[sectionIndices.Length];
            sectionPeriodsLang = new Object[sectionIndices.Length];
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                result[i] = items[sectionIndices[i]].Periode;
                sectionPeriodsLang[i] = result[i];
            }
            return result;
        }

        private int[] GetSectionIndices()
        {
            List<int> sectionIndices = new List<int>();
            // Reads items[0] unconditionally, so the list must hold at least one Ranking whenever
            // this runs.
            string periode = items[0].Periode;
            sectionIndices.Add(0);
            // A single pass adds an index wherever Periode differs from the previous run's value;
            // string != compares the values ordinally.
            for (int i = 1; i < items.Count; i++)
            {
                if (items[i].Periode != periode)
                {
                    periode = items[i].Periode;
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

        public void Restore()
        {
            sectionIndices = GetSectionIndices();
            NotifyDataSetChanged();
        }

        public int GetSectionStart(int itemPosition)
        {
            // Maps a row to the first row of its section; for example, with {0, 5, 9}, position 7
            // is in section 1, which starts at row 5.
            return GetPositionForSection(GetSectionForPosition(itemPosition));
        }

        public int GetPositionForSection(int section)
        {
            // Out-of-range sections are clamped; for example, with {0, 5, 9}, section 7 becomes 2
            // and returns 9, and section -1 becomes 0 and returns 0.
            if (section >= sectionIndices.Length)
                section = sectionIndices.Length - 1;
            else if (section < 0)
                section = 0;

            return sectionIndices[section];
        }

        public int GetSectionForPosition(int position)
        {
            // Returns the section before the first start index greater than position. With {0, 5,
            // 9}, position 7 passes 0 and 5 and stops at 9, giving 1. Position 0 stops at 5,
            // giving 0, and position 12 passes all three, giving 2.
            for (int i = 0; i < sectionIndices.Length; i++)
            {
                if (position < sectionIndices[i])
                    return i - 1;
            }
            return sectionIndices.Length - 1;
        }

        public Object[] GetSections()
        {
            // Returns whichever array GetStartingPeriods or Clear last assigned.
            return sectionPeriodsLang;
        }
    }

}
