// Stand-in for the Android support libraries (Android.Support.V4.*, Android.Support.V7.*): compat helpers, ViewPager with its adapter, SwipeRefreshLayout, AppCompatActivity and its AlertDialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Support.V4.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        /// <summary>
        /// Always false here; Android answers true after the user has denied the permission without
        /// choosing not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) { return false; }

        /// <summary>Posts OnRequestPermissionsResult with the answers from Device.Permissions.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Content.ContextCompat.CheckSelfPermission(activity, p)).ToArray();
            Device.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>The ARGB value of a Resource.Color id, from Resources/values/colors.xml.</summary>
        public static int GetColor(Context context, int id) { return ResourceTable.Color(id); }

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            // A permission with no entry in Device.Permissions counts as granted; Android reports
            // dangerous permissions denied until the user grants them.
            return Device.Permissions.TryGetValue(permission, out var answer) ? answer : Permission.Granted;
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>content://authority/root/absolute/path, as a FileProvider with a root-path entry gives.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // No path configuration is read and no file is rejected; Android throws
            // IllegalArgumentException for a file outside every configured root.
            return Android.Net.Uri.Parse("content://" + authority + "/root" + file.AbsolutePath);
        }
    }
}

namespace Android.Support.V4.Content.PM
{
    public class ShortcutManagerCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// Every id, even an unknown one, gives a new empty ColorDrawable; Android loads the
        /// drawable and throws for an unknown id.
        /// </summary>
        public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme) { return new ColorDrawable(); }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal readonly List<ViewPager> pagers = new List<ViewPager>();

        protected PagerAdapter() { }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException("InstantiateItem"); }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }

        public virtual int GetItemPosition(Java.Lang.Object @object) { return PositionUnchanged; }

        public virtual ICharSequence GetPageTitleFormatted(int position) { return null; }

        /// <summary>Pages whose GetItemPosition is PositionNone are destroyed and instantiated again, on the UI thread.</summary>
        public void NotifyDataSetChanged()
        {
            Device.RunOnUi(() =>
            {
                foreach (var pager in pagers.ToList())
                    pager.DataSetChanged();
            });
        }
    }

    public class ViewPager : ViewGroup
    {
        private readonly List<Java.Lang.Object> pages = new List<Java.Lang.Object>();
        private PagerAdapter adapter;
        private int currentItem;

        public ViewPager(Context context) : base(context) { }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public int OffscreenPageLimit { get; set; } = 1;

        /// <summary>Setting it instantiates every page; the pager's children are what the adapter adds.</summary>
        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null)
                {
                    for (int i = 0; i < pages.Count; i++)
                        adapter.DestroyItem(this, i, pages[i]);
                    adapter.pagers.Remove(this);
                }
                pages.Clear();
                currentItem = 0;
                adapter = value;
                if (adapter == null)
                    return;
                adapter.pagers.Add(this);
                // OffscreenPageLimit is not consulted; Android keeps only the current page and
                // that many neighbours on each side instantiated.
                for (int i = 0; i < adapter.Count; i++)
                    pages.Add(adapter.InstantiateItem(this, i));
            }
        }

        /// <summary>Setting another page raises PageSelected.</summary>
        public int CurrentItem
        {
            get { return currentItem; }
            set
            {
                if (value == currentItem)
                    return;
                // Any value is kept, even past the last page; Android clamps it to the adapter's
                // range.
                currentItem = value;
                PageSelected?.Invoke(this, new PageSelectedEventArgs(value));
            }
        }

        internal void DataSetChanged()
        {
            int count = adapter.Count;
            var kept = new List<Java.Lang.Object>();
            for (int i = 0; i < pages.Count; i++)
            {
                // Only PositionNone matters: a page whose GetItemPosition returns a new index
                // stays where it was, where Android would move it.
                if (i >= count || adapter.GetItemPosition(pages[i]) == PagerAdapter.PositionNone)
                {
                    adapter.DestroyItem(this, i, pages[i]);
                    kept.Add(null);
                }
                else
                    kept.Add(pages[i]);
            }
            pages.Clear();
            for (int i = 0; i < count; i++)
                pages.Add(i < kept.Count && kept[i] != null ? kept[i] : adapter.InstantiateItem(this, i));
            if (currentItem >= count)
                currentItem = System.Math.Max(0, count - 1);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.View.Animation
{
    public class FastOutSlowInInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
    {
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        public virtual bool CanChildScrollUp() { return false; }

        public void SetColorSchemeColors(params int[] colors) { }

        /// <summary>Stand-in only: a pull to refresh; sets Refreshing and raises Refresh.</summary>
        public void PerformRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
    }

    public abstract class ActionBar : Java.Lang.Object
    {
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog() { }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.PositiveText = text; dialog.positive = handler; return this; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
    }
}
