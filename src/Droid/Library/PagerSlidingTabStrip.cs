using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SybeDex.Droid.Library
{
    /// <summary>
    /// Tab strip for a ViewPager: one text tab per page, titled by the adapter's
    /// GetPageTitleFormatted. A tap shows that page, and the selected tab follows the pager. Set the
    /// properties before SetViewPager, which builds the tabs.
    /// </summary>
    public class PagerSlidingTabStrip : HorizontalScrollView
    {
        private readonly LinearLayout tabsContainer;
        private ViewPager pager;
        private Typeface tabTypeface;
        private TypefaceStyle tabTypefaceStyle = TypefaceStyle.Normal;

        /// <summary>
        /// In pixels.
        /// </summary>
        public int TabTextSize { get; set; }

        /// <summary>
        /// The text colour of the selected tab; the others are white.
        /// </summary>
        public int IndicatorColor { get; set; }

        /// <summary>
        /// When true, the tabs share the strip's width equally.
        /// </summary>
        public bool ShouldExpand { get; set; }

        public PagerSlidingTabStrip(Context context) : this(context, null)
        {
        }

        public PagerSlidingTabStrip(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            tabsContainer = new LinearLayout(context);
            AddView(tabsContainer);
        }

        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
            tabTypeface = typeface;
            tabTypefaceStyle = style;
        }

        /// <summary>
        /// Rebuilds the tabs from the pager's adapter, so call it again after setting a new adapter.
        /// </summary>
        public void SetViewPager(ViewPager pager)
        {
            if (this.pager != null)
                this.pager.PageSelected -= OnPageSelected;
            this.pager = pager;
            pager.PageSelected += OnPageSelected;

            tabsContainer.RemoveAllViews();
            for (int i = 0; i < pager.Adapter.Count; i++)
            {
                var position = i;
                var tab = new TextView(Context);
                tab.Text = pager.Adapter.GetPageTitleFormatted(i).ToString();
                if (TabTextSize > 0)
                    tab.SetTextSize(ComplexUnitType.Px, TabTextSize);
                tab.SetTypeface(tabTypeface, tabTypefaceStyle);
                if (ShouldExpand)
                    tab.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1f);
                tab.Click += (sender, e) => pager.CurrentItem = position;
                tabsContainer.AddView(tab);
            }
            SelectTab(pager.CurrentItem);
        }

        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            SelectTab(e.Position);
        }

        private void SelectTab(int position)
        {
            var selectedColor = new Color((IndicatorColor >> 16) & 0xff, (IndicatorColor >> 8) & 0xff, IndicatorColor & 0xff, (IndicatorColor >> 24) & 0xff);
            for (int i = 0; i < tabsContainer.ChildCount; i++)
            {
                var tab = (TextView)tabsContainer.GetChildAt(i);
                tab.Selected = i == position;
                tab.SetTextColor(i == position ? selectedColor : Color.White);
            }
        }
    }
}
