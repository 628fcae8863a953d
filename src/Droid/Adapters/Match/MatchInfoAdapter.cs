/*
 * Binds MatchInfoItem entries to rows showing an uppercased title and subtitle in the app's medium
 * typeface. GetView reuses recycled rows through a holder kept in the row's Tag, and shades
 * alternate rows differently.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Feed;

namespace SybeDex.Droid.Adapters.Match
{
    public class MatchInfoAdapter : BaseAdapter<MatchInfoItem>
    {
        private readonly List<MatchInfoItem> items;
        private readonly Activity context;

        public MatchInfoAdapter(Activity context, List<MatchInfoItem> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override MatchInfoItem this[int index] => items[index];
        public override long GetItemId(int position) => position;

        public override Java.Lang.Object GetItem(int position) => position;

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A null convertView or one without a MyViewHolder tag both lead to inflating a new
            // row.
            var holder = convertView?.Tag as MyViewHolder;
            var view = convertView;

            if (holder == null)
            {
                holder = new MyViewHolder();
                view = LayoutInflater.From(context).Inflate(Resource.Layout.match_info_pager_item, parent, false);
                holder.Title = view.FindViewById<TextView>(Resource.Id.tv_team_title);

                holder.SubTitle = view.FindViewById<TextView>(Resource.Id.tv_match_date);

                view.Tag = holder;
            }

            // The text is rewritten on every call because a recycled row still shows the previous
            // item's values.
            holder.Title.Text = items[position].Title.ToUpper();
            holder.Title.SetTypeface(Screens.Base.App.Medium, TypefaceStyle.Normal);
            holder.SubTitle.Text = items[position].Subtitle.ToUpper();
            holder.SubTitle.SetTypeface(Screens.Base.App.Medium, TypefaceStyle.Normal);

            // Colours are #AARRGGBB. Odd positions get #00000000 (alpha 0, fully transparent), and
            // even positions get #05000000 (black at alpha 5 of 255, a very faint tint). Both
            // branches set a colour because a recycled row may come from a position of the other
            // parity.
            if (position % 2 == 1)
            {
                view.SetBackgroundColor(Color.ParseColor("#00000000"));
            }
            else
            {
                view.SetBackgroundColor(Color.ParseColor("#05000000"));
            }


            return view;
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
            public TextView SubTitle { get; set; }
        }
    }
}
