/*
 * Supplies ViewPager pages for a list of FavoTabItem entries, creating a BaseFavoPage of the
 * item's Type when a page is needed and removing it again in DestroyItem. The page view itself
 * serves as the page key object. GetItemPosition returns PositionNone, so a data-set change makes
 * the pager rebuild its pages.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using Java.Lang;
using SybeDex.Droid.Screens.Favorites;

namespace SybeDex.Droid.Adapters.Favorites
{
    public class FavoPagerAdapter : PagerAdapter
    {
        private readonly List<FavoTabItem> items;
        private readonly Activity context;
        private FavoTabItem item;
        public FavoPagerAdapter(Activity context, List<FavoTabItem> items) : base()
        {
            this.items = items;
            this.context = context;
        }
        public override int Count => items.Count;

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView((View)objectValue);
        }
     
        /// <summary>
        /// PositionNone marks each existing page as stale, so after NotifyDataSetChanged the pager
        /// destroys and re-instantiates pages from the current list.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }
        
        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue) => view == objectValue;
        
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The tab title is the item's Title, uppercased.
            return new Java.Lang.String(items[position % this.items.Count].Title.ToUpper());
        }
        
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            item = items[position];
            View view = new BaseFavoPage(context, item.Type);

            container.AddView(view);

            return view;
        }
    }
}
