/*
 * Shows DefaultItem entries in an Android list view, one row per item with its Title in the medium
 * app typeface. The text colour comes from the item, and rows alternate between a transparent
 * background and a faint tint. Rows are recycled through a view holder cached in the row's Tag, so
 * the layout is inflated and searched only for new rows.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Match;

namespace SybeDex.Droid.Adapters
{
    public class DefaultAdapter : BaseAdapter<DefaultItem>
    {
        readonly List<DefaultItem> items;
        private readonly Activity context;

        public DefaultAdapter(Activity context, List<DefaultItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override DefaultItem this[int index]
        {
            get
            {
                return items[index];
            }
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
                return items.Count;
            }
        }


        /// <summary>
        /// A convertView whose Tag is not a MyViewHolder is treated like no view, and a fresh row
        /// is inflated from the DefaultItem layout.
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

                view = inflater.Inflate(Resource.Layout.DefaultItem, parent, false);
                holder.Title = view.FindViewById<TextView>(Resource.Id.title);

                view.Tag = holder;
            }

            //fill in your items
            holder.Title.Text = items[position].Title;
            // The typeface and colour are set on every bind, not only at inflation, so a recycled
            // row is restyled for its new item.
            holder.Title.SetTypeface(App.Medium, Android.Graphics.TypefaceStyle.Normal);

            // Color must be a string that Color.ParseColor accepts, such as #RRGGBB or #AARRGGBB.
            // A null Color falls back to black, which also clears a colour left over from the
            // row's previous item.
            if (items[position].Color != null)
            {
                holder.Title.SetTextColor(Android.Graphics.Color.ParseColor(items[position].Color));
            }
            else
            {

                holder.Title.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
            }

            // Odd rows get a transparent background and even rows a faint black tint. Example:
            // positions 0 and 2 are tinted, and 1 and 3 are clear.
            if (position % 2 == 1)
            {
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#00000000"));
            }
            else
            {
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#05000000"));
            }

            return view;
        }

        class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }
    }
}
