/*
 * Shows MediaFilterItem entries as single-line dropdown rows, using each item's Title on a
 * background of the app colour. Rows are recycled through a MyViewHolder kept in the view's Tag,
 * and each bind sets the text, the typeface and the background.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Base;

namespace SybeDex.Droid.Adapters
{
    public class DropDownFilterAdapter : BaseAdapter<MediaFilterItem> 
    {
        readonly List<MediaFilterItem> items;
        readonly Activity context;

        public DropDownFilterAdapter(Activity context, List<MediaFilterItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override MediaFilterItem this[int index]
        {
            get { return items[index]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Returns the position itself rather than the MediaFilterItem; use the indexer for the
        /// item.
        /// </summary>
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
            // A new cell_dropdown row is inflated only when the recycled view carries no holder
            // from this adapter.
            if (myViewHolder == null)
            {
                myViewHolder = new MyViewHolder();
                itemView = LayoutInflater.From(context).Inflate(Resource.Layout.cell_dropdown, parent, false);
                myViewHolder.Title = itemView.FindViewById<TextView>(Resource.Id.title);
                itemView.Tag = myViewHolder;
            }
            myViewHolder.Title.Text = items[position].Title;
            myViewHolder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal);
            // App.Color must be a colour string Color.ParseColor accepts; every row shares this
            // background.
            itemView.SetBackgroundColor(Color.ParseColor(App.Color));
            return itemView;
        }

        class MyViewHolder : Java.Lang.Object
        {
            public TextView Title { get; set; }
        }
    }
}
