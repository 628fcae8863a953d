/*
 * Binds a list of ScoreItem matches to rows of the top_3_pager_item layout. Each row shows a date,
 * a state and two team blocks, and each team block has a title, a logo, tinted logo backgrounds, a
 * ranking and four recent-result slots. GetView inflates a row and caches its child views in a
 * MyViewHolder stored in the row's Tag, or takes both from a recycled row. Because rows are
 * reused, each binding first puts the rating and result slots back to a default state. setStats
 * then fills them from the item's MatchStats for the home and the away team, while Picasso loads
 * the logos asynchronously.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Base;
using Square.Picasso;

namespace SybeDex.Droid.Adapters.Favorites
{
    public class FavoAdapter : BaseAdapter<ScoreItem>
    {
        /// <summary>
        /// The list is stored by reference, not copied, so Count and the indexer always read the
        /// caller's current contents.
        /// </summary>
        private List<ScoreItem> items;
        /// <summary>
        /// Used both to inflate rows and as the Picasso context for logo loading.
        /// </summary>
        private Activity context;

        public FavoAdapter(Activity context, List<ScoreItem> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override ScoreItem this[int index] => items[index];
        public override long GetItemId(int position) => position;

        public override Java.Lang.Object GetItem(int position) => position;

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The as-cast gives null both when convertView is null and when its Tag is not a
            // MyViewHolder, so either case inflates a fresh row.
            var holder = convertView?.Tag as MyViewHolder;
            var view = convertView;

            if (holder == null)
            {
                holder = new MyViewHolder();
                // Passing parent with attachToRoot false applies the layout params from the XML
                // while leaving it to the list to attach the returned view.
                view = LayoutInflater.From(context).Inflate(Resource.Layout.top_3_pager_item, parent, false);

                holder.State = view.FindViewById<TextView>(Resource.Id.tv_top_3_pager_status);
                holder.Date = view.FindViewById<TextView>(Resource.Id.tv_top_3_pager_date);

                holder.HomeView = view.FindViewById<LinearLayout>(Resource.Id.team_1);
                holder.AwayView = view.FindViewById<LinearLayout>(Resource.Id.team_2);

                // team_1 and team_2 contain children with the same ids, so each lookup starts from
                // its own team container; searching from the row would return the first team's
                // child for both.
                holder.HomeTitle = holder.HomeView.FindViewById<TextView>(Resource.Id.tv_team_title);
                holder.AwayTitle = holder.AwayView.FindViewById<TextView>(Resource.Id.tv_team_title);

                holder.HomeLogo = holder.HomeView.FindViewById<ImageView>(Resource.Id.tv_team_logo);
                holder.AwayLogo = holder.AwayView.FindViewById<ImageView>(Resource.Id.tv_team_logo);

                holder.HomeBackground = holder.HomeView.FindViewById<ImageView>(Resource.Id.v_team_logo_back);
                holder.AwayBackground = holder.AwayView.FindViewById<ImageView>(Resource.Id.v_team_logo_back);

                holder.HomeInner = holder.HomeView.FindViewById<ImageView>(Resource.Id.v_team_logo_back_inner);
                holder.AwayInner = holder.AwayView.FindViewById<ImageView>(Resource.Id.v_team_logo_back_inner);


                holder.HomeRating = holder.HomeView.FindViewById<TextView>(Resource.Id.tv_team_place);
                holder.AwayRating = holder.AwayView.FindViewById<TextView>(Resource.Id.tv_team_place);

                holder.HomeGameOne = holder.HomeView.FindViewById<TextView>(Resource.Id.v_team_game_1);
                holder.HomeGameTwo = holder.HomeView.FindViewById<TextView>(Resource.Id.v_team_game_2);
                holder.HomeGameThree = holder.HomeView.FindViewById<TextView>(Resource.Id.v_team_game_3);
                holder.HomeGameFour = holder.HomeView.FindViewById<TextView>(Resource.Id.v_team_game_4);

                holder.AwayGameOne = holder.AwayView.FindViewById<TextView>(Resource.Id.v_team_game_1);
                holder.AwayGameTwo = holder.AwayView.FindViewById<TextView>(Resource.Id.v_team_game_2);
                holder.AwayGameThree = holder.AwayView.FindViewById<TextView>(Resource.Id.v_team_game_3);
                holder.AwayGameFour = holder.AwayView.FindViewById<TextView>(Resource.Id.v_team_game_4);

                // Collecting the slots in order lets the reset loops and setStats address them by
                // index, so result i of a team lands in slot i.
                holder.HomeGames = new List<TextView>();
                holder.AwayGames = new List<TextView>();

                holder.HomeGames.Add(holder.HomeGameOne);
                holder.HomeGames.Add(holder.HomeGameTwo);
                holder.HomeGames.Add(holder.HomeGameThree);
                holder.HomeGames.Add(holder.HomeGameFour);

                holder.AwayGames.Add(holder.AwayGameOne);
                holder.AwayGames.Add(holder.AwayGameTwo);
                holder.AwayGames.Add(holder.AwayGameThree);
                holder.AwayGames.Add(holder.AwayGameFour);

                // Later calls with this row as convertView find the holder here and skip inflation
                // and all FindViewById lookups.
                view.Tag = holder;
            }

            var item = items[position];

            holder.HomeTitle.Text = item.Match.ThuisClub.ToUpper();
            holder.HomeTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
            holder.AwayTitle.Text = item.Match.UitClub.ToUpper();
            holder.AwayTitle.SetTypeface(App.Medium, TypefaceStyle.Normal);
            // The custom format prints the day as two digits followed by the abbreviated month
            // name of the current culture, and the result is uppercased.
            holder.Date.Text = item.Match.Date.ToString("dd MMM").ToUpper();
            holder.Date.SetTypeface(App.Medium, TypefaceStyle.Normal);

            // SrcAtop tints only the drawable's non-transparent pixels with the given colour, so
            // the background keeps its shape.
            holder.HomeInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.logo_inner), PorterDuff.Mode.SrcAtop);
            holder.AwayInner.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.logo_inner), PorterDuff.Mode.SrcAtop);

            Console.WriteLine("thuis " + item.Match.ThuisTeamIsOfClub.ToString() + " / uit " + item.Match.UitTeamIsOfClub.ToString());

            // A team belonging to the club gets the app colour parsed from App.Color, and any
            // other team gets logo_team_back. Both branches set a filter, so a recycled row never
            // keeps the previous match's tint.
            if (item.Match.ThuisTeamIsOfClub)
            {
                holder.HomeBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                holder.HomeBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.logo_team_back), PorterDuff.Mode.SrcAtop);
            }

            if (item.Match.UitTeamIsOfClub)
            {
                holder.AwayBackground.Background.SetColorFilter(Color.ParseColor(App.Color), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                holder.AwayBackground.Background.SetColorFilter(AppUtils.GetColor(Resource.Color.logo_team_back), PorterDuff.Mode.SrcAtop);
            }

            holder.State.SetTypeface(App.Medium, TypefaceStyle.Normal);
            holder.HomeRating.SetTypeface(App.Medium, TypefaceStyle.Normal);
            // SetAlpha takes 0 to 255, so 125 draws the rating background at roughly half opacity.
            holder.HomeRating.Background.SetAlpha(125);
            holder.AwayRating.SetTypeface(App.Medium, TypefaceStyle.Normal);
            holder.AwayRating.Background.SetAlpha(125);

            // Each slot is cleared to "-", loses its result tint, is dimmed to alpha 110 and
            // hidden. This keeps results of a previously bound match from showing, and setStats
            // only reveals slots that have a result.
            foreach (var game in holder.HomeGames)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
                game.SetTypeface(App.Medium, TypefaceStyle.Normal);
            }

            foreach (var game in holder.AwayGames)
            {
                game.Text = "-";
                game.Background.ClearColorFilter();
                game.Background.SetAlpha(110);
                game.Visibility = ViewStates.Gone;
                game.SetTypeface(App.Medium, TypefaceStyle.Normal);
            }

            // The rating is reset and made visible again because setStats hides it for a team
            // ranked 0, and that row may be reused for a ranked team or one without stats.
            holder.HomeRating.Text = "-";
            holder.AwayRating.Text = "-";
            holder.HomeRating.Visibility = ViewStates.Visible;
            holder.AwayRating.Visibility = ViewStates.Visible;

            // With no logo URL, the pending Picasso request for this ImageView is cancelled so an
            // earlier load for the recycled row cannot arrive later, and the image is then
            // cleared.
            if (!string.IsNullOrEmpty(item.Match.ThuisLogo))
            {
                // Fit defers the load until the ImageView has a size and scales to it, and
                // CenterInside keeps the logo's aspect ratio within those bounds.
                Picasso.With(context).Load(item.Match.ThuisLogo).Fit().CenterInside().Into(holder.HomeLogo);
            }
            else
            {
                Picasso.With(context).CancelRequest(holder.HomeLogo);
                holder.HomeLogo.SetImageDrawable(null);
            }

            if (!string.IsNullOrEmpty(item.Match.UitLogo))
            {
                Picasso.With(context).Load(item.Match.UitLogo).Fit().CenterInside().Into(holder.AwayLogo);
            }
            else
            {
                Picasso.With(context).CancelRequest(holder.AwayLogo);
                holder.AwayLogo.SetImageDrawable(null);
            }

            holder.State.Text = item.Match.StateText;

            // Without MatchStats the row keeps its reset state: all result slots hidden and both
            // ratings showing "-".
            if (item.MatchStats != null)
            {
                setStats(holder.HomeGames, holder.HomeRating, item.MatchStats.ThuisTeam);
                setStats(holder.AwayGames, holder.AwayRating, item.MatchStats.UitTeam);
            }

            return view;
        }

        /// <summary>
        /// Fills one team's ranking and result slots, and null stats leave the reset state
        /// untouched. A ranking of 0 hides the rating, and any other value is shown as text. Result
        /// i goes to games[i], so Results may hold at most as many entries as there are slots, four
        /// here. For example, Results [Winst, Gelijk] shows slot 0 as "W", slot 1 as "G", and slots
        /// 2 and 3 stay hidden.
        /// </summary>
        private static void setStats(IList<TextView> games, TextView rating, DAL.Data.MatchStatistics.TeamStatistic stats)
        {
            if (stats != null)
            {
                if (stats.Ranking == 0)
                {
                    rating.Text = "-";
                    rating.Visibility = ViewStates.Gone;
                } else
                {
                    rating.Text = stats.Ranking.ToString();
                }

                if (stats.Results.Count > 0)
                {
                    for (var i = 0; i < stats.Results.Count; i++)
                    {
                        var result = stats.Results[i];
                        if (result == MatchResult.Winst)
                        {
                            games[i].Text = "W";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.input_success), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        } else
                        if (result == MatchResult.Gelijk)
                        {
                            games[i].Text = "G";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        } else
                        {
                            games[i].Text = "V";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.text_gray_3), PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }

                        // Restores full opacity (255) on a slot that the reset in GetView dimmed
                        // to 110.
                        games[i].Background.SetAlpha(255);
                    }
                } else
                {
                    Console.WriteLine("NO RESULTS");
                }
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only accepts Java objects.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView State { get; set; }
            public TextView Date { get; set; }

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

            public TextView HomeRating { get; set; }
            public TextView AwayRating { get; set; }

            public TextView HomeGameOne { get; set; }
            public TextView AwayGameOne { get; set; }

            public TextView HomeGameTwo { get; set; }
            public TextView AwayGameTwo { get; set; }

            public TextView HomeGameThree { get; set; }
            public TextView AwayGameThree { get; set; }

            public TextView HomeGameFour { get; set; }
            public TextView AwayGameFour { get; set; }

            public TextView HomeGameFive { get; set; }
            public TextView AwayGameFive { get; set; }

            /// <summary>
            /// Ordered result slots of each team, filled once at inflation and reused for every
            /// binding of the row.
            /// </summary>
            public List<TextView> HomeGames { get; set; }
            public List<TextView> AwayGames { get; set; }
        }
    }
}
