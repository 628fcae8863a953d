// Stand-in for Android.Widget: text, image, layout and adapter views that keep their state and bind their adapters headless.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get; set; } = "";
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public float TextSize { get; set; } = 14f;
        public int CurrentTextColor { get; private set; } = Color.ParseColor("#FF000000");

        public void SetTextColor(Color color) { CurrentTextColor = color; }
        public void SetTextSize(float size) { TextSize = size; }
        /// <summary>
        /// The unit is ignored and TextSize keeps the raw number. Android converts the size to
        /// pixels for the unit given and reports TextSize in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { TextSize = size; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetMarqueeRepeatLimit(int marqueeLimit) { }
        public void SetSingleLine() { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>What was last loaded into the view: a URL or resource id (set by the Picasso stand-in).</summary>
        public string ImageSource { get; set; }
        public Bitmap ImageBitmap { get; private set; }
        public Drawable Drawable { get; private set; }

        /// <summary>
        /// Drawable is left unchanged here. Android wraps the bitmap in a drawable, which Drawable
        /// then returns.
        /// </summary>
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; }
        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public float Weight;
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public interface ISectionIndexer
    {
        int GetPositionForSection(int sectionIndex);
        int GetSectionForPosition(int position);
        Java.Lang.Object[] GetSections();
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal readonly List<AdapterView> views = new List<AdapterView>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>Re-binds the rows of every list or spinner showing this adapter, on the UI thread.</summary>
        public void NotifyDataSetChanged()
        {
            Device.RunOnUi(() =>
            {
                foreach (var view in views.ToList())
                    view.Bind();
            });
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }

        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        private IAdapter adapter;

        public AdapterView(Context context) : base(context) { }

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal IAdapter RawAdapter
        {
            get { return adapter; }
            set
            {
                (adapter as BaseAdapter)?.views.Remove(this);
                adapter = value;
                (adapter as BaseAdapter)?.views.Add(this);
                Bind();
            }
        }

        /// <summary>One child per row from GetView, the previous rows offered as convertView.</summary>
        internal void Bind()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            // Every row is built at once, each offered the old child at the same index. Android's
            // ListView builds only the rows on screen and recycles rows that scroll off.
            for (int i = 0; adapter != null && i < adapter.Count; i++)
                AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }

        /// <summary>Raises ItemClick, as a tap on a row does.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        internal void RaiseItemSelected(int position)
        {
            // The id passed is the position itself, not the adapter's GetItemId, which is what
            // Android passes.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get { return (IListAdapter)RawAdapter; }
            set { RawAdapter = value; }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Setting it selects row 0 and, as Android does after layout, posts ItemSelected for it.</summary>
        public ISpinnerAdapter Adapter
        {
            get { return (ISpinnerAdapter)RawAdapter; }
            set
            {
                RawAdapter = value;
                SelectedItemPosition = 0;
                if (value != null && value.Count > 0)
                    Device.Post(() => RaiseItemSelected(0));
            }
        }

        public int SelectedItemPosition { get; private set; }

        /// <summary>Selects a row and raises ItemSelected.</summary>
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // ItemSelected is raised at once and on every call, even for the current row. Android
            // reports it after layout and only when the selection changes.
            RaiseItemSelected(position);
        }
    }
}
