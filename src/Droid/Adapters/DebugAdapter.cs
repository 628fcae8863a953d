/*
 * Shows a list of DebugItem objects in an Android list view, one row per item with its Title,
 * using the DefaultItem row layout. Rows are recycled through a view holder kept in each row's
 * Tag, and even and odd rows get different backgrounds.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Match;

namespace SybeDex.Droid.Adapters
{
    public class DebugAdapter : BaseAdapter<DebugItem>
    {
        readonly List<DebugItem> items;
        private readonly Activity context;

        public DebugAdapter(Activity context, List<DebugItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override DebugItem this[int index]
        {
            get
            {
                return items[index];
            }
        }

        /// <summary>
        /// The id is the position itself, so it follows the row, not the item.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position as a Java object, not the item; the typed indexer returns the
        /// DebugItem.
        /// </summary>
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
        /// Reuses convertView when its Tag holds a MyViewHolder. Otherwise it inflates a new row,
        /// looks up the title once and caches it in the Tag, so later binds skip FindViewById.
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

            // Both branches set a colour because a recycled row keeps whatever background its
            // previous position gave it.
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
