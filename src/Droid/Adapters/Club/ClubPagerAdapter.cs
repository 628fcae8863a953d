/*
 * Supplies the tab pages of a ViewPager, building one BaseClubPage per ClubTabItem from that
 * item's Type and using the page view itself as the key object. GetItemPosition reports every page
 * as gone, so each data-set change makes the pager destroy and rebuild all pages.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Views;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Club;

namespace SybeDex.Droid.Adapters.Club
{
    public class ClubPagerAdapter : PagerAdapter
    {
        readonly List<ClubTabItem> items;
        readonly Activity context;
        /// <summary>
        /// Holds the tab item most recently passed to InstantiateItem.
        /// </summary>
        ClubTabItem item;

        public ClubPagerAdapter(Activity context, List<ClubTabItem> items)
        {
            this.items = items;
            this.context = context;

        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView((View)objectValue);
        }

        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            // PositionNone makes the ViewPager drop and re-create every page on
            // NotifyDataSetChanged instead of keeping existing ones.
            return PositionNone;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return view == objectValue;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // The position is wrapped with the count before indexing; for positions below Count
            // this gives the same item.
            return new Java.Lang.String(items[position % items.Count].Title.ToUpper());
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            item = items[position];

            View page = new BaseClubPage(context, item.Type);

            container.AddView(page);

            return page;
        }


       
    }
}
