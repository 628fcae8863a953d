/*
 * A swipe-to-refresh layout that decides whether the pull gesture may start by looking at every
 * view under its first child, not only that child. A refresh is allowed only when none of those
 * views can still scroll toward the top. This fits screens whose scrolling list sits inside
 * wrapper layouts.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;

namespace SybeDex
{
    public class ScrollChildSwipeRefreshLayout : SwipeRefreshLayout
    {
        public ScrollChildSwipeRefreshLayout (Context context)
            : base(context)
        { }

        public ScrollChildSwipeRefreshLayout (Context context, IAttributeSet attrs)
            : base(context, attrs)
        { }

        public override bool CanChildScrollUp ()
        {
            // Walks the first child and every descendant depth-first. Any stops at the first view
            // that can scroll up (direction -1). With no child, the sequence is empty, so the pull
            // is allowed.
            return GetChildrenRecursively(GetChildAt(0)).Any((v) => v.CanScrollVertically(-1));
        }

        public IEnumerable<View> GetChildrenRecursively(View v)
        {
            if (v == null)
                yield break;

            yield return v;

            var grp = v as ViewGroup;
            if (grp != null)
            {
                for (int i = 0; i < grp.ChildCount; i++)
                    foreach (var c in GetChildrenRecursively(grp.GetChildAt(i)))
                        yield return c;
            }
        }
    }
}
