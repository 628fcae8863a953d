// Stand-in for the view libraries the app uses: StickyListHeaders (adapter interface), MaterialLoadingProgressBar (CircleProgressBar) and ViewPagerIndicator (LinePageIndicator).
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace com.refractored.components.stickylistheaders
{
    /// <summary>
    /// SetColorSchemeColors ignores its colours and LinePageIndicator only stores its pager,
    /// drawing no lines, unlike the real libraries.
    /// </summary>
    public interface IStickyListHeadersAdapter : IListAdapter
    {
        long GetHeaderId(int position);
        View GetHeaderView(int position, View convertView, ViewGroup parent);
    }
}

namespace Lsjwzh.Widget.MaterialLoadingProgressBar
{
    public class CircleProgressBar : ImageView
    {
        public CircleProgressBar(Context context) : base(context) { }

        public CircleProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetColorSchemeColors(params int[] colors) { }
    }
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class LinePageIndicator : View
    {
        private ViewPager pager;

        public LinePageIndicator(Context context) : base(context) { }

        public LinePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetViewPager(ViewPager view) { pager = view; }
    }
}
