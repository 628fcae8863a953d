/*
 * Lists teams with name, match day and a favourite star, and can let the user toggle a favourite
 * by tapping the star. Favourite state is read from and written through DataManager by TeamId
 * rather than stored in the adapter, so after a toggle the adapter calls NotifyDataSetChanged and
 * every row re-reads its star colour. Each row's holder records the position it currently shows,
 * which the click handler uses to find the team.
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
	public class TeamsAdapter : BaseAdapter<SybeDex.BL.Team>
	{
		readonly List<SybeDex.BL.Team> items;
		readonly Activity context;
		/// <summary>
		/// Fixed for the adapter's lifetime; when true, titles are drawn white.
		/// </summary>
		readonly bool dark;
        /// <summary>
        /// When false, no click handler is attached, so the star only displays the state.
        /// </summary>
        readonly bool starClickable;

		public TeamsAdapter(Activity context, List<SybeDex.BL.Team> items, bool dark = false, bool starClickable = true)
		{
			this.context = context; 
			this.items = items;
			this.dark = dark;
            this.starClickable = starClickable;
		}

		public override SybeDex.BL.Team this[int index]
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
			if (myViewHolder == null)
			{
				myViewHolder = new MyViewHolder();
				itemView = LayoutInflater.From(context).Inflate (Resource.Layout.cell_teams, parent, false);
				myViewHolder.Title = itemView.FindViewById <TextView> (Resource.Id.title);
				myViewHolder.Day = itemView.FindViewById <TextView> (Resource.Id.day);
                myViewHolder.Icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
                myViewHolder.IconHolder = itemView.FindViewById<LinearLayout>(Resource.Id.iconholder);

                // The handler is attached once per inflated row, not per bind, so a recycled row
                // never collects extra handlers.
                if(starClickable)
                {
                    var holder = myViewHolder;
                    myViewHolder.IconHolder.Click += delegate {
                        // Reads holder.Position at click time, which the line after the inflate
                        // block updates on every bind, so a recycled row toggles the team it shows
                        // now and not the one it was created for.
                        DataManager.FavoriteToggle(items[holder.Position].TeamId);
                        // Redraws all rows so the star tint reflects the new favourite state.
                        NotifyDataSetChanged();
                    };
                }

				itemView.Tag = myViewHolder;
			}
			myViewHolder.Position = position;
			myViewHolder.Title.Text = items[position].Name;
			myViewHolder.Title.SetTypeface(App.Medium, TypefaceStyle.Normal);
			myViewHolder.Day.Text = items[position].Wedstrijddag;
			myViewHolder.Day.SetTypeface(App.Regular, TypefaceStyle.Normal);

			// No else branch is needed: dark never changes, so every row in this adapter gets the
			// same title colour.
			if(dark) myViewHolder.Title.SetTextColor(Color.ParseColor("#ffffff"));

            // A non-favourite star gets the IconTransparent tint and a favourite one the app
            // colour; both cases set a filter so recycled rows are always correct.
            if(!DataManager.IsFavorite(items[position].TeamId))
            {
                myViewHolder.Icon.SetColorFilter(AppUtils.GetColor(Resource.Color.IconTransparent), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                myViewHolder.Icon.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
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

		class MyViewHolder : Java.Lang.Object
		{
			public TextView Title { get; set; }
			public TextView Day { get; set; }
            public ImageView Icon { get; set; }
			public LinearLayout IconHolder { get; set; }
			/// <summary>
			/// Position of the team this row currently shows, set on each bind for the click
			/// handler.
			/// </summary>
			public int Position { get; set; }
		}
	}
}
