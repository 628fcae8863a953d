/*
 * Lists DWSClub entries as rows with a name, a tinted icon and a logo loaded by Picasso, with
 * alternating row shading. GetView reuses a row through its cached MyViewHolder and rewrites every
 * field on each bind, so recycled rows carry nothing over. Count tolerates a null list by
 * reporting zero rows.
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
using Square.Picasso;

namespace SybeDex.Droid.Adapters
{
	public class ClubSelectAdapter : BaseAdapter<DWSClub>
	{
		readonly List<DWSClub> items;
		readonly Activity context;

		public ClubSelectAdapter(Activity context, List<DWSClub> items)
        {
			this.context = context; 
			this.items = items;
		}

		public override DWSClub this[int index]
		{
			get { return items[index]; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		/// <summary>
		/// Returns the position itself rather than the club; the indexer returns the DWSClub.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
            return position;
		}
		public override int Count
		{
			get { 
                // A null list is shown as an empty list instead of failing.
                if(items == null) return 0; 
                return items.Count; 
            }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			MyViewHolder myViewHolder = null;
			var itemView = convertView; 

			if (itemView != null) myViewHolder = itemView.Tag as MyViewHolder;
			if (myViewHolder == null)
			{
				myViewHolder = new MyViewHolder();
				itemView = LayoutInflater.From(context).Inflate (Resource.Layout.cell_club, parent, false);
				myViewHolder.Title = itemView.FindViewById <TextView> (Resource.Id.title);
                myViewHolder.Icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
                myViewHolder.IconBackground = itemView.FindViewById<ImageView>(Resource.Id.iconbackground);
                myViewHolder.Inner = itemView.FindViewById<ImageView>(Resource.Id.inner);

				itemView.Tag = myViewHolder;
			}
			myViewHolder.Title.Text = items[position].Name;
			myViewHolder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal); 
            // Both tint filters are set on every bind, so they are the same for every row.
            myViewHolder.IconBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconLight), PorterDuff.Mode.SrcAtop);
            myViewHolder.Inner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconDark), PorterDuff.Mode.SrcAtop);

            // With no logo the pending load is cancelled and the ImageView cleared, so a recycled
            // row does not show the previous club's logo.
            if(!string.IsNullOrEmpty(items[position].Logo))
            {
                Picasso.With(context)
                       .Load(items[position].Logo)
                       .Fit()
                       .CenterInside()
                       .Into(myViewHolder.Icon);
            }
            else
            {
                Picasso.With(context).CancelRequest(myViewHolder.Icon);
                myViewHolder.Icon.SetImageDrawable(null);
            }

			// Odd and even positions get different backgrounds, giving alternating row shading.
			if(position % 2 == 1)
			{
				itemView.SetBackgroundColor(Color.ParseColor("#00000000"));
			}
			else
			{
				itemView.SetBackgroundColor(Color.ParseColor("#05000000"));
			}

            return itemView;
		}

		/// <summary>
		/// Holds the row's child views in the view's Tag so FindViewById runs once per inflated
		/// row.
		/// </summary>
		class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
            public ImageView Icon { get; set; }
            public ImageView IconBackground { get; set; }
            public ImageView Inner { get; set; }
		}
	}
}
