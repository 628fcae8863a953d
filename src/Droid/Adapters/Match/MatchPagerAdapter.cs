/*
 * Supplies ViewPager pages for MatchTabItem entries, choosing the page by the item's Index: 0
 * gives a MatchInfoPage, 1 a MatchMapPage that also receives the bundle, and 2 a MatchMediaPage.
 * Created pages are kept in views at their pager position and removed again in DestroyItem. The
 * public lifecycle methods use that list to forward Reload, OnResume, OnDestroy, OnPause and
 * OnLowMemory to the map page, and a call for a position whose item has any other Index does
 * nothing.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Java.Lang;
using SybeDex.Droid.Screens.Feed;
using SybeDex.Droid.Screens.Match;

namespace SybeDex.Droid.Adapters.Match
{
    public class MatchPagerAdapter: PagerAdapter
    {
        private readonly List<MatchTabItem> items;
        private readonly Activity context;
        /// <summary>
        /// Optional saved state, handed only to the map page when it is created.
        /// </summary>
        private readonly Bundle bundle;
        /// <summary>
        /// Holds one entry per item, null until InstantiateItem creates that page and null again
        /// after DestroyItem.
        /// </summary>
        private readonly List<View> views;

        public MatchPagerAdapter(Activity context, List<MatchTabItem> items, Bundle bundle = null)
        {
            // Wrapping an array makes the list start with one null entry per item, so
            // views[position] can be assigned directly. A plain capacity argument would leave
            // Count at 0 and make that assignment throw.
            views = new List<View>(new View[items.Count]);
            this.items = items;
            this.context = context;
            this.bundle = bundle;
            Console.WriteLine("### PAGER BUNDLE : " + bundle);                        
        }
        public override int Count => items.Count;

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView((View)objectValue);
            // Clearing the entry lets the lifecycle methods tell that the page no longer exists;
            // OnPause checks for this.
            views[position] = null;
        }

        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            return PositionNone;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue) => view == objectValue;

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The tab title is the item's Title, uppercased.
            return new Java.Lang.String(items[position % items.Count].Title.ToUpper());
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var item = items[position];
            View view = null;

            switch (item.Index)
            {
                case 0:
                    view = new MatchInfoPage(context, item.Match);
                    break;
                case 1:
                    Console.WriteLine("### PAGER BUNDLE MAP : " + bundle);
                    view = new MatchMapPage(context, bundle, item.Match);
                    break;
                case 2:
                    view = new MatchMediaPage(context, item.Match);
                    break;
            }

            // Views are stored at their pager position, where the lifecycle methods look them up.
            views[position] = view;

            container.AddView(view);

            return view;
        }

        /// <summary>
        /// Only the map tab reacts. The cast expects the page at this position to exist already, so
        /// it should be called after the pager has instantiated that position.
        /// </summary>
        public void Reload(int position)
        {
            Console.WriteLine("### MATCHPAGER ADAPTER RELOAD : " + position);

            if(items[position].Index == 1)
            {
                ((MatchMapPage)views[position]).Reload();
            }
        }

        /// <summary>
        /// Forwards the resume call to the map page when the tab at position is the map tab, and
        /// needs that page to exist.
        /// </summary>
        public void OnResume(int position)
        {
            Console.WriteLine("### MATCHPAGER ADAPTER ONRESUME : " + position);

            if (items[position].Index == 1)
            {
                ((MatchMapPage)views[position]).OnResume();
            }
        }

        /// <summary>
        /// Forwards the destroy call to the map page when the tab at position is the map tab, and
        /// needs that page to exist.
        /// </summary>
        public void OnDestroy(int position)
        {
            Console.WriteLine("### MATCHPAGER ADAPTER ONDESTROY : " + position);

            if (items[position].Index == 1)
            {
                ((MatchMapPage)views[position]).OnDestroy();
            }
        }

        public void OnPause(int position)
        {
            Console.WriteLine("### MATCHPAGER ADAPTER ONPAUSE : " + position);

            if (items[position].Index == 1)
            {
                // Skips the call when the map page at this position has not been created yet or
                // was already removed by DestroyItem.
                if(views[position] != null)
                    ((MatchMapPage)views[position]).OnPause();
            }
        }

        /// <summary>
        /// Forwards the low-memory call to the map page when the tab at position is the map tab,
        /// and needs that page to exist.
        /// </summary>
        public void OnLowMemory(int position)
        {
            Console.WriteLine("### MATCHPAGER ADAPTER ONLOWMEMORY : " + position);

            if (items[position].Index == 1)
            {
                ((MatchMapPage)views[position]).OnLowMemory();
            }
        }
    }
}
