/*
 * Shows a list of matches, one row per match, with each side's club name, logo and tinted icon,
 * plus the match date and a state text. GetView reuses a row's inflated view and its MyViewHolder,
 * found through the view's Tag, and inflates a new cell only when no holder is attached. Every
 * bind rewrites all visible fields, including both tint filters and both logo slots, so a recycled
 * row never keeps the previous match's look. The list is held by reference and not copied, so
 * changes to it show only after the owner asks the list to redraw.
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

namespace SybeDex.Droid.Adapters.Club
{
	using Match = SybeDex.BL.Match;
	/// <summary>
	/// Binds a list of Match objects to cell_match rows; the indexer, Count and GetView all read
	/// the same list passed to the constructor.
	/// </summary>
	public class ClubAdapter : BaseAdapter<Match>
	{
		readonly List<Match> items;
		readonly Activity context;

		public ClubAdapter(Activity context, List<Match> items)
        {
			this.context = context; 
			this.items = items;
		}

		public override Match this[int index]
		{
			get { return items[index]; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		/// <summary>
		/// Returns the position itself rather than the Match; callers that need the match use the
		/// indexer.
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


			// The Tag is only a MyViewHolder on a view this adapter inflated, so any other
			// convertView falls through to a fresh inflate.
			if (itemView != null) myViewHolder = itemView.Tag as MyViewHolder;
			if (myViewHolder == null)
			{
				myViewHolder = new MyViewHolder();

                // Inflating with parent but attachToRoot false applies the parent's layout params
                // without adding the row to it, which the list does itself.
                itemView = LayoutInflater.From(context).Inflate (Resource.Layout.cell_match, parent, false);
                myViewHolder.State = itemView.FindViewById<TextView>(Resource.Id.state);
                myViewHolder.Date = itemView.FindViewById<TextView>(Resource.Id.date);
                myViewHolder.HomeView = itemView.FindViewById<LinearLayout>(Resource.Id.homeview);
                myViewHolder.AwayView = itemView.FindViewById<LinearLayout>(Resource.Id.awayview);
                // The home and away halves reuse the same child ids (title, icon, iconbackground,
                // inner), so each lookup is scoped to its own half's LinearLayout to get the right
                // view.
                myViewHolder.HomeTitle = myViewHolder.HomeView.FindViewById<TextView>(Resource.Id.title);
                myViewHolder.AwayTitle = myViewHolder.AwayView.FindViewById<TextView>(Resource.Id.title);
                myViewHolder.HomeLogo = myViewHolder.HomeView.FindViewById<ImageView>(Resource.Id.icon);
                myViewHolder.AwayLogo = myViewHolder.AwayView.FindViewById<ImageView>(Resource.Id.icon);
                myViewHolder.HomeBackground = myViewHolder.HomeView.FindViewById<ImageView>(Resource.Id.iconbackground);
                myViewHolder.AwayBackground = myViewHolder.AwayView.FindViewById<ImageView>(Resource.Id.iconbackground);
                myViewHolder.HomeInner = myViewHolder.HomeView.FindViewById<ImageView>(Resource.Id.inner);
                myViewHolder.AwayInner = myViewHolder.AwayView.FindViewById<ImageView>(Resource.Id.inner);
				itemView.Tag = myViewHolder;
			}
			Match item = items[position];
			// Club names and the date are uppercased; with an English culture a date of 5 March
			// shows as "05 MAR" through the "dd MMM" format.
			myViewHolder.HomeTitle.Text = item.ThuisClub.ToUpper();
			myViewHolder.HomeTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
			myViewHolder.AwayTitle.Text = item.UitClub.ToUpper();
			myViewHolder.AwayTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
			myViewHolder.Date.Text = item.Date.ToString("dd MMM").ToUpper();
            myViewHolder.Date.SetTypeface(App.Medium, TypefaceStyle.Normal);

            // The inner circles always get the dark tint, set on every bind so that recycled rows
            // stay consistent.
            myViewHolder.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconDark), PorterDuff.Mode.SrcAtop);
            myViewHolder.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconDark), PorterDuff.Mode.SrcAtop);
            Console.WriteLine("thuis " + item.ThuisTeamIsOfClub.ToString() + " / uit " + item.UitTeamIsOfClub.ToString());
            // Each side is tinted with App.Color when that team belongs to the club and with
            // IconLight otherwise; both branches set a filter so a recycled row never keeps the
            // previous match's tint.
            if(item.ThuisTeamIsOfClub)
            {
                // App.Color must be a colour string that Color.ParseColor accepts, or this call
                // throws.
                myViewHolder.HomeBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                myViewHolder.HomeBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconLight), PorterDuff.Mode.SrcAtop);
            }

            if(item.UitTeamIsOfClub)
            {
                myViewHolder.AwayBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                myViewHolder.AwayBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.IconLight), PorterDuff.Mode.SrcAtop);
            }

			myViewHolder.State.SetTypeface(App.Medium, TypefaceStyle.Normal);

			// Without a logo the pending load is cancelled and the ImageView cleared, so a recycled
			// row shows no old logo.
			if(!string.IsNullOrEmpty(item.ThuisLogo))
			{
				Picasso.With(context)
					.Load(item.ThuisLogo)
					.Fit()
					.CenterInside()
					.Into(myViewHolder.HomeLogo);
			}
			else
			{
				Picasso.With(context).CancelRequest(myViewHolder.HomeLogo);
				myViewHolder.HomeLogo.SetImageDrawable(null);
			}

			if(!string.IsNullOrEmpty(item.UitLogo))
			{
				Picasso.With(context)
					.Load(item.UitLogo)
					.Fit()
					.CenterInside()
					.Into(myViewHolder.AwayLogo);
			}
			else
			{
				Picasso.With(context).CancelRequest(myViewHolder.AwayLogo);
				myViewHolder.AwayLogo.SetImageDrawable(null);
			}

            // The state text is set last, after the typeface was applied above.
            myViewHolder.State.Text = item.StateText;
			return itemView;
		}

		/// <summary>
		/// Caches the row's child views so FindViewById runs once per inflated row, not on every
		/// scroll; it derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		class MyViewHolder : Java.Lang.Object
		{
			public TextView Date { get; set; }
			public TextView State { get; set; }
			public LinearLayout HomeView { get; set; }
			public LinearLayout AwayView { get; set; }
			public TextView HomeTitle { get; set; }
			public TextView AwayTitle { get; set; }
            public ImageView HomeLogo { get; set; }
            public ImageView AwayLogo { get; set; }
            public ImageView HomeBackground { get; set; }
            public ImageView AwayBackground { get; set; }
            public ImageView HomeInner { get; set; }
            public ImageView AwayInner { get; set; }
		}
	}
}
