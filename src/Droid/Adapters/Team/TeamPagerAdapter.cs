/*
 * Supplies a view pager with one page per tab item, building the page view from the item's
 * CompetitionViewType and passing the team id and competition. Views are added to and removed from
 * the container directly, and each view serves as its own page key. GetItemPosition always returns
 * PositionNone, so NotifyDataSetChanged makes the pager rebuild every page.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using SybeDex.Droid.Common;
using Java.Lang;
using SybeDex.Droid.Screens.Base;
using SybeDex.Droid.Screens.Teams;

namespace SybeDex.Droid.Adapters.Team
{
    public class TeamPagerAdapter : PagerAdapter
    {
        private readonly List<TabItem> items;
        private readonly Activity context;
        /// <summary>
        /// Holds only the most recently instantiated item.
        /// </summary>
        TabItem item;

        public TeamPagerAdapter(Activity context, List<TabItem> items)
        {
            this.items = items;
            this.context = context;
        }
        public override int Count => items.Count;

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // Works because InstantiateItem returns the view itself as the page object.
            return view == @object;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Wraps the position modulo Count and uppercases the title.
            return new Java.Lang.String(items[position % items.Count].Title.ToUpper());
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            item = items[position];

            View view;

            switch (item.Type)
            {
                case AppEnums.CompetitionViewType.Team:
                    view = new TeamPage(context, item.Team.TeamId, item.Competitie);
                    break;
                case AppEnums.CompetitionViewType.Uitslagen:
                    view = new ScorePage(context, item.Team.TeamId, item.Competitie);
                    break;
                case AppEnums.CompetitionViewType.Stand:
                    view = new PositionPage(context, item.Team.TeamId, item.Competitie);
                    break;
                // Programma, and any other value, produces a ProgramPage.
                default:
                    view = new ProgramPage(context, item.Team.TeamId, item.Competitie);
                    break;
            }

            container.AddView(view);
            return view;
        }
    }
}
