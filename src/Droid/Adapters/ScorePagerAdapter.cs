/*
 * Pages through ScoreItem entries in a ViewPager, one score card per page. Each card shows two
 * teams with logos, names, ranking and up to four results, plus the date, time, competition and
 * match state. InstantiateItem builds each card, adds it to the container, returns it as the page
 * key and records it in views by position, so Update can later restart the team-name marquees on a
 * given page. When clicks are enabled, the adapter is each card's click listener and uses the
 * position in the card's Tag to open MatchDetailScreen. GetItemPosition returns PositionNone, so a
 * data change makes the pager rebuild every page instead of reusing one.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using static SybeDex.DAL.Data.MatchStatistics;
using Square.Picasso;
using Color = Android.Graphics.Color;
using SybeDex.Droid.Screens.Match;
using System.Collections.Generic;
using SybeDex.Droid.Screens.Base;
using Android.Text;

namespace SybeDex.Droid.Adapters
{
    public class ScorePagerAdapter : PagerAdapter, global::Android.Views.View.IOnClickListener
    {
        List<ScoreItem> items;
        Android.App.Activity context;
        bool clickEnabled;
        /// <summary>
        /// Card view per page position, filled by InstantiateItem and read by Update. A position's
        /// entry is overwritten each time its page is rebuilt.
        /// </summary>
        Dictionary<int, View> views;

        /// <summary>
        /// Result-slot text views of the most recently built card only, because InstantiateItem
        /// replaces both lists on every call.
        /// </summary>
        List<TextView> homeGames = new List<TextView>();
        List<TextView> awayGames = new List<TextView>();

        /// <summary>
        /// clickEnabled defaults to true; pass false to get cards that do not react to taps.
        /// </summary>
        public ScorePagerAdapter(Android.App.Activity context, List<ScoreItem> items, bool clickEnabled = true)
        {
            this.views = new Dictionary<int, View>();
            this.items = items;
            this.context = context;
            this.clickEnabled = clickEnabled;
        }

        public override int Count => items.Count;

        /// <summary>
        /// Page keys are the card views themselves, so destroying a page only removes that view
        /// from the container.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView((View)(objectValue));
        }

        /// <summary>
        /// Reporting every page as gone makes NotifyDataSetChanged destroy and re-instantiate all
        /// pages, so cards always reflect the current items.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }

        /// <summary>
        /// InstantiateItem returns the inflated layout as the key object, so the key and the view
        /// are the same instance.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return view == objectValue;
        }


        public void OnClick(View view)
        {
            System.Console.WriteLine("CLICK ON VIEWPAGER " + view.Tag);

            // Tag holds the page position stored by InstantiateItem. Cards without a Match do
            // nothing on tap; others pass the match, club team and competition ids to
            // MatchDetailScreen.
            int pos = (int)view.Tag;

            var item = items[pos];

            if (item.Match != null)
            {
                var intent = new Intent(this.context, typeof(MatchDetailScreen));
                intent.PutExtra("matchId", item.Match.MatchId);
                intent.PutExtra("clubTeamId", item.Match.ClubTeamId);
                intent.PutExtra("compId", item.Match.CompId);

                this.context.StartActivity(intent);
            }
        }



        /// <summary>
        /// Looks up the card stored for index and re-applies the marquee settings to both team
        /// names. Setting Selected matters because Android scrolls a marquee only on a selected or
        /// focused TextView. When views is empty, it only logs NO VIEWS.
        /// </summary>
        public void Update(int index)
        {
            if (this.views != null && this.views.Count > 0 && this.views[index] != null)
            {

                var view = this.views[index];

                var topWrapper = view.FindViewById<LinearLayout>(Resource.Id.teamContainerTop);
                var bottomWrapper = view.FindViewById<LinearLayout>(Resource.Id.teamContainerBottom);

                var tvTeamTextNameBottom = bottomWrapper.FindViewById<TextView>(Resource.Id.title);
                var tvTeamTextNameTop = topWrapper.FindViewById<TextView>(Resource.Id.title);

                tvTeamTextNameBottom.Ellipsize = TextUtils.TruncateAt.Marquee;
                tvTeamTextNameBottom.SetMarqueeRepeatLimit(-1);
                tvTeamTextNameBottom.SetSingleLine();
                tvTeamTextNameBottom.SetFadingEdgeLength(10);
                tvTeamTextNameBottom.HorizontalFadingEdgeEnabled = true;
                tvTeamTextNameBottom.Selected = true;

                tvTeamTextNameTop.Ellipsize = TextUtils.TruncateAt.Marquee;
                tvTeamTextNameTop.SetMarqueeRepeatLimit(-1);
                tvTeamTextNameTop.SetSingleLine();
                tvTeamTextNameTop.SetFadingEdgeLength(10);
                tvTeamTextNameTop.HorizontalFadingEdgeEnabled = true;
                tvTeamTextNameTop.Selected = true;

                System.Console.WriteLine("UPDATE SELECT :" + index);
            }
            else
            {

                System.Console.WriteLine("NO VIEWS");   
            }
        }

        /// <summary>
        /// Builds one card in a fixed order. It inflates without attaching, resets the result
        /// slots, fills the match details when item.Match is set, applies statistics last, and then
        /// adds the card to the container and to views.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var inflater = (LayoutInflater)container.Context.GetSystemService(Context.LayoutInflaterService);

            this.homeGames = new List<TextView>();
            this.awayGames = new List<TextView>();

            ScoreItem item = items[position];

            var layout = inflater.Inflate(Resource.Layout.ScoreItem, container, false);

            var matchStateTextView = layout.FindViewById<TextView>(Resource.Id.matchStateText);
            matchStateTextView.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var matchCompetitionView = layout.FindViewById<TextView>(Resource.Id.competitionText);
            matchCompetitionView.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var matchDateTextView = layout.FindViewById<TextView>(Resource.Id.dateText);
            matchDateTextView.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var matchHourTextView = layout.FindViewById<TextView>(Resource.Id.matchHoursText);
            matchHourTextView.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var topWrapper = layout.FindViewById<LinearLayout>(Resource.Id.teamContainerTop);
            var bottomWrapper = layout.FindViewById<LinearLayout>(Resource.Id.teamContainerBottom);

            var topWrapperImg = topWrapper.FindViewById<ImageView>(Resource.Id.teamImg);
            var bottomWrapperImg = bottomWrapper.FindViewById<ImageView>(Resource.Id.teamImg);

            // Tints both logo backgrounds white with SrcAtop, which recolours the drawable's
            // existing shape.
            bottomWrapper.FindViewById<RelativeLayout>(Resource.Id.iconBackground).Background.SetColorFilter(Color.White, Android.Graphics.PorterDuff.Mode.SrcAtop);
            topWrapper.FindViewById<RelativeLayout>(Resource.Id.iconBackground).Background.SetColorFilter(Color.White, Android.Graphics.PorterDuff.Mode.SrcAtop);

            var tvTeamTextNameTop = topWrapper.FindViewById<TextView>(Resource.Id.title);
            tvTeamTextNameTop.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var tvTeamTextNameBottom = bottomWrapper.FindViewById<TextView>(Resource.Id.title);
            tvTeamTextNameBottom.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var teamStatTopRatingTextView = topWrapper.FindViewById<TextView>(Resource.Id.rankText);
            teamStatTopRatingTextView.SetTypeface(App.Medium, TypefaceStyle.Normal);
            // Ranking badges are drawn at alpha 125 out of 255, about half opacity.
            teamStatTopRatingTextView.Background.SetAlpha(125);

            var teamStatBottomRatingTextView = bottomWrapper.FindViewById<TextView>(Resource.Id.rankText);
            teamStatBottomRatingTextView.SetTypeface(App.Medium, TypefaceStyle.Normal);
            teamStatBottomRatingTextView.Background.SetAlpha(125);


            var homeGame1 = topWrapper.FindViewById<TextView>(Resource.Id.homeGame1);
            homeGame1.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var homeGame2 = topWrapper.FindViewById<TextView>(Resource.Id.homeGame2);
            homeGame2.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var homeGame3 = topWrapper.FindViewById<TextView>(Resource.Id.homeGame3);
            homeGame3.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var homeGame4 = topWrapper.FindViewById<TextView>(Resource.Id.homeGame4);
            homeGame4.SetTypeface(App.Medium, TypefaceStyle.Normal);

            this.homeGames.Add(homeGame1);
            this.homeGames.Add(homeGame2);
            this.homeGames.Add(homeGame3);
            this.homeGames.Add(homeGame4);

            // The bottom wrapper uses the same homeGame ids, so each team's four slots are found
            // inside its own wrapper.
            var awayGame1 = bottomWrapper.FindViewById<TextView>(Resource.Id.homeGame1);
            awayGame1.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var awayGame2 = bottomWrapper.FindViewById<TextView>(Resource.Id.homeGame2);
            awayGame2.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var awayGame3 = bottomWrapper.FindViewById<TextView>(Resource.Id.homeGame3);
            awayGame3.SetTypeface(App.Medium, TypefaceStyle.Normal);

            var awayGame4 = bottomWrapper.FindViewById<TextView>(Resource.Id.homeGame4);
            awayGame4.SetTypeface(App.Medium, TypefaceStyle.Normal);

            this.awayGames.Add(awayGame1);
            this.awayGames.Add(awayGame2);
            this.awayGames.Add(awayGame3);
            this.awayGames.Add(awayGame4);

            // All eight result slots start as a hidden dash on an untinted background at alpha
            // 110. SetStats then reveals and colours only the slots that have results, so a team
            // with two results shows two boxes.
            foreach (TextView element in this.homeGames) {

                element.Text = "-";
                element.Background.ClearColorFilter();
                element.Background.SetAlpha(110);
                element.Visibility = ViewStates.Gone;
            }

            foreach (TextView element in this.awayGames)
            {
                element.Text = "-";
                element.Background.ClearColorFilter();
                element.Background.SetAlpha(110);
                element.Visibility = ViewStates.Gone;
            }

            // Both rankings start visible, and SetStats hides one only when its Ranking is 0.
            teamStatTopRatingTextView.Visibility = ViewStates.Visible;
            teamStatBottomRatingTextView.Visibility = ViewStates.Visible;

            if (item.Match != null)
            {
                // A logo is requested only when its URL is non-empty; otherwise the image view
                // keeps what the layout supplies.
                if (!string.IsNullOrEmpty(item.Match.ThuisLogo))
                {
                    Picasso.With(context).Load(item.Match.ThuisLogo).Fit().CenterInside().Into(topWrapperImg);
                }

                if (!string.IsNullOrEmpty(item.Match.UitLogo))
                {
                    Picasso.With(context).Load(item.Match.UitLogo).Fit().CenterInside().Into(bottomWrapperImg);
                }
            }

            if (item.Match != null)
            {
                // The home club goes on top and the away club on the bottom. Each name is
                // upper-cased and set as a single-line marquee that repeats without end (limit -1)
                // when it is too long to fit.
                tvTeamTextNameTop.Text = item.Match.ThuisClub.ToUpper();
                tvTeamTextNameTop.Selected = true;
                tvTeamTextNameTop.Ellipsize = TextUtils.TruncateAt.Marquee;
                tvTeamTextNameTop.SetMarqueeRepeatLimit(-1);
                tvTeamTextNameTop.SetSingleLine();
                tvTeamTextNameTop.SetFadingEdgeLength(10);
                tvTeamTextNameTop.HorizontalFadingEdgeEnabled = true;
            }
            else
            {
                tvTeamTextNameTop.Text = "";
            }

            if (item.Match != null)
            {
                tvTeamTextNameBottom.Text = item.Match.UitClub.ToUpper();
                tvTeamTextNameBottom.Selected = true;

                tvTeamTextNameBottom.Ellipsize = TextUtils.TruncateAt.Marquee;
                tvTeamTextNameBottom.SetMarqueeRepeatLimit(-1);
                tvTeamTextNameBottom.SetSingleLine();
                tvTeamTextNameBottom.SetFadingEdgeLength(10);
                tvTeamTextNameBottom.HorizontalFadingEdgeEnabled = true;
            }
            else
            {
                tvTeamTextNameBottom.Text = "";
            }

            if (item.Match != null)
            {
                // The date shows the day and full month name in upper case. The time uses the
                // 24-hour HH:mm pattern, for example 19:30.
                matchDateTextView.Text = item.Match.Date.ToString("dd MMMM").ToUpper();
                matchHourTextView.Text = item.Match.Date.ToString("HH:mm").ToUpper();
            }
            else
            {
                matchDateTextView.Text = "";
                matchHourTextView.Text = "";
            }



            // The competition line appears only when the match has a Competitie with a non-empty
            // ClassName. Otherwise it is removed from the layout with Gone.
            if (item.Match != null && item.Match.Competitie != null && !string.IsNullOrEmpty(item.Match.Competitie.ClassName))
            {
                matchCompetitionView.Text = item.Match.Competitie.ClassName.ToUpper();
                matchCompetitionView.Visibility = ViewStates.Visible;
            } else
            {
                matchCompetitionView.Visibility = ViewStates.Gone;
            }

            if (item.Match != null)
            {
                matchStateTextView.Text = item.Match.StateText;
            } else
            {
                matchStateTextView.Text = "";
            }

            // For matches in the Program state, the hour line is hidden, leaving the date and
            // state text.
            if (item.Match != null && item.Match.State == MatchState.Program)
            {
                matchHourTextView.Visibility = ViewStates.Gone;
            }

            // Stores the position so OnClick can find the ScoreItem again.
            layout.Tag = position;

            if (this.clickEnabled)
            {
                layout.SetOnClickListener(this);
            }

            // Stats are applied after the defaults above, so they override the dashes and the
            // visible rankings.
            if (item.MatchStats != null)
            {
                SetStats(this.homeGames, teamStatTopRatingTextView, item.MatchStats.ThuisTeam);
                SetStats(this.awayGames, teamStatBottomRatingTextView, item.MatchStats.UitTeam);
            }


            // PagerAdapter requires the page to be added to the container here. The returned
            // layout is also the key checked by IsViewFromObject and removed by DestroyItem.
            container.AddView(layout);

            this.views[position] = layout;

            return layout;
        }

        /// <summary>
        /// Fills one team's ranking and result slots from stats, and null stats leave the defaults
        /// untouched. Result i fills slot i: Winst shows W in the win colour, Gelijk shows G in the
        /// tie colour, and any other result shows V in the loss colour, each at full alpha 255.
        /// Example: results Winst, Winst, Gelijk show W, W, G and leave the fourth slot hidden.
        /// </summary>
        static void SetStats (IList<TextView> games, TextView rating, TeamStatistic stats) {

            if (stats != null)
            {

                // A Ranking of 0 shows a dash and hides the badge. Any other value is shown as its
                // number.
                if (stats.Ranking == 0)
                {
                    rating.Text = "-";
                    rating.Visibility = ViewStates.Gone;
                }
                else {
                    rating.Text = stats.Ranking.ToString();
                }

                // With no results, every slot stays hidden and only a log line is written.
                if (stats.Results.Count > 0)
                {
                    for (int i = 0; i < stats.Results.Count; i++)
                    {

                        MatchResult result = stats.Results[i];

                        if (result == MatchResult.Winst)
                        {
                            games[i].Text = "W";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_match_win), Android.Graphics.PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }
                        else if (result == MatchResult.Gelijk)
                        {
                            games[i].Text = "G";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_match_tie), Android.Graphics.PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            games[i].Text = "V";
                            games[i].Background.SetColorFilter(AppUtils.GetColor(Resource.Color.color_match_loss), Android.Graphics.PorterDuff.Mode.SrcAtop);
                            games[i].Visibility = ViewStates.Visible;
                        }

                        games[i].Background.SetAlpha(255);
                    }
                } else
                {
                    System.Console.WriteLine("NO RESULTS");
                }
            }

        }
    }
}
