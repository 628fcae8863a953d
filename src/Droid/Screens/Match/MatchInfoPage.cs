/*
 * A LinearLayout view that lists a match's Details entries as title and subtitle rows, or shows a
 * styled "no data" placeholder when there are none. Everything is built and filled once, in the
 * constructor.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using SybeDex.BL;
using SybeDex.Droid.Adapters.Match;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Feed;
using Square.Picasso;
using static Android.Support.V4.View.ViewPager;
using Android.Support.V4.View;

namespace SybeDex.Droid.Screens.Match
{
    public class MatchInfoPage : LinearLayout
    {
        public ListView List;
        public Activity ParentActivity;
        private LayoutInflater inflater;
        private readonly LinearLayout noData;

        private SybeDex.BL.Match match;


        /// <summary>
        /// Inflates FeedListLayout into this view and tints the placeholder images. It loads the
        /// configured logo into the placeholder emoji through the parent activity's UI thread, then
        /// fills the list right away.
        /// </summary>
        public MatchInfoPage(Activity context, SybeDex.BL.Match match) : base(context)
        {
            this.ParentActivity = context;
            this.inflater = LayoutInflater.From(context);
            this.match = match;
            inflater.Inflate(Resource.Layout.FeedListLayout, this);

            List = this.FindViewById<ListView>(Resource.Id.feedList);
            noData = this.FindViewById<LinearLayout>(Resource.Id.placeHolderLayout);
            var textView = noData.FindViewById<TextView>(Resource.Id.placeHolderText);
            noData.FindViewById<ImageView>(Resource.Id.placeHolderImage).Background.SetColorFilter(AppUtils.GetColor(Resource.Color.primaryColorLight), PorterDuff.Mode.SrcAtop);
            noData.FindViewById<ImageView>(Resource.Id.placerHolderRefresh).Background.SetColorFilter(Color.White, PorterDuff.Mode.SrcAtop);
            textView.Text = "no_data".Translate().ToUpper();
            textView.SetTypeface(App.Medium, TypefaceStyle.Normal);
            ParentActivity.RunOnUiThread(() =>
            {
                var placeHolderEmoji = noData.FindViewById<ImageView>(Resource.Id.placeHolderEmoji);
                if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Logo))
                    Picasso.With(ParentActivity).Load(AppData.Config.Logo).Into(placeHolderEmoji);
            });
            getInfo();
        }

        /// <summary>
        /// Each Details entry becomes one row, with the key as Title and the value as Subtitle, in
        /// enumeration order. Two entries give two rows. A null match or empty details show the
        /// placeholder instead.
        /// </summary>
        private void getInfo()
        {
            if (match != null)
            {
                var data = new List<MatchInfoItem>();
                foreach (var item in match.Details)
                {
                    Console.WriteLine(item.Key + "-" + item.Value);
                    data.Add(new MatchInfoItem()
                    {
                        Title = item.Key,
                        Subtitle = item.Value
                    });
                }

                if (data.Count > 0)
                {
                    var adapter = new MatchInfoAdapter(ParentActivity, data);
                    List.Adapter = adapter;
                    ToggleData(true);
                }
                else
                    ToggleData(false);
            }
            else
               ToggleData(false);
        }
        
        /// <summary>
        /// Exactly one of the list and the placeholder is visible after each call.
        /// </summary>
        private void ToggleData(bool available)
        {
            if (available)
            {
                List.Visibility = ViewStates.Visible;
                noData.Visibility = ViewStates.Gone;
            }
            else
            {
                List.Visibility = ViewStates.Gone;
                noData.Visibility = ViewStates.Visible;
            }
        }
    }
}
