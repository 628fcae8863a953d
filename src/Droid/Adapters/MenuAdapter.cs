/*
 * Binds a list of MenuItem objects to menu rows, showing each title in upper case in the bold app
 * font with an icon, and dims every row except the selected one. Select rewrites the Selected flag
 * on all items and GetView reads that flag when it draws, so a redraw after Select shows the new
 * choice.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;

namespace SybeDex.Droid.Adapters
{
	public class MenuAdapter : BaseAdapter<MenuItem>
	{
		/// <summary>
		/// The adapter keeps a reference to the caller's list, so Select changes the flags on the
		/// caller's own items.
		/// </summary>
		private readonly List<MenuItem> items;

		private class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public ImageView Icon { get; set; }
		}
		private readonly Android.App.Activity context;

		public MenuAdapter(Android.App.Activity context, List<MenuItem> items)
		{
		    this.context = context;
			this.items = items;
		}

		public override MenuItem this[int index] => items[index];

	    /// <summary>
	    /// Sets Selected on the item at index and clears it on every other item, so an index
	    /// outside 0..Count-1, such as -1, leaves no item selected. Passing notify as false updates
	    /// the flags without redrawing the rows.
	    /// </summary>
	    public void Select(int index,bool notify = true)
		{
		    selectedPos = index;
            for (var i=0;i<items.Count;i++){
                items[i].Selected = (i==selectedPos);
            }
		    if (notify) {
                NotifyDataSetChanged();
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
        private int selectedPos = -1;

	    public override int Count => items.Count;

	    public override View GetView(int position, View convertView, ViewGroup parent)
	    {
	        MyViewHolder holder = null;

	        View view = convertView;
	        if (view != null)
	            holder = view.Tag as MyViewHolder;

	        // A row is inflated only when there is no recycled view or its Tag holds no holder;
	        // storing the holder in Tag spares the FindViewById lookups when a row is reused.
	        if (holder == null) {
	            holder = new MyViewHolder();
	            view = LayoutInflater.From(context).Inflate(Resource.Layout.menu_list_item, parent, false);
	            holder.Title = view.FindViewById<TextView>(Resource.Id.title);
	            holder.Icon = view.FindViewById<ImageView>(Resource.Id.icon);
	            view.Tag = holder;
	        }
	        holder.Title.Text = items[position].Titel.ToUpper();
	        holder.Title.SetTypeface(App.Bold, TypefaceStyle.Normal);
	        if (!string.IsNullOrEmpty(items[position].IcoonUrl)) {
	            Picasso.With(context).Load(items[position].IcoonUrl).Fit().CenterInside().Into(holder.Icon);
	        } else if (items[position].Id == AppConstants.SETTINGSID) {
	            Picasso.With(context).Load(Resource.Drawable.ic_menu_settings).Fit().CenterInside().Into(holder.Icon);
	        } else {
	            // Cancelling first stops a pending load for the row's earlier item from later
	            // filling this recycled ImageView.
	            Picasso.With(context).CancelRequest(holder.Icon);
	            holder.Icon.SetImageDrawable(null);
	        }

	        holder.Title.Alpha = .5f;
	        holder.Icon.Alpha = .5f;
	        if (items[position].Selected) {
	            holder.Title.Alpha = 1;
	            holder.Icon.Alpha = 1;
	        }
	        return view;
	    }
	}

}
