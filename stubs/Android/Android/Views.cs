// Stand-in for Android.Views (+ .Animations, .InputMethods): a headless view tree with real state, events a host can fire, and a layout inflater reading the app's layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum LayerType
    {
        None = 0,
        Software = 1
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Pointer1Up = 6
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private float x, y;

        public MotionEventActions Action { get; private set; }

        /// <summary>Creates an event, as a host does to feed touches to DispatchTouchEvent.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action, x = x, y = y };
        }

        public float GetX() { return x; }
        public float GetY() { return y; }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>A 1080x1920 screen.</summary>
        public void GetSize(Point outSize)
        {
            // The size is fixed at 1080 by 1920 in this stub, while Android reports the real
            // display's size.
            outSize.X = 1080;
            outSize.Y = 1920;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class DefaultWindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get { return new Display(); } }
    }

    public class View : Java.Lang.Object
    {
        private EventHandler click;
        private IOnClickListener clickListener;
        private IOnTouchListener touchListener;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public bool Selected { get; set; }
        public bool Clickable { get; set; }
        public bool HorizontalFadingEdgeEnabled { get; set; }
        public Java.Lang.Object Tag { get; set; }
        /// <summary>Width in pixels: from the layout's dp/px layout_width, else the screen width.</summary>
        public int Width { get; set; } = 1080;
        public Drawable Background { get; set; } = new ColorDrawable();
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Resources Resources { get { return Context.Resources; } }

        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        public View FindViewById(int id) { return Find(id); }

        public T FindViewById<T>(int id) where T : View { return (T)Find(id); }

        internal virtual View Find(int id) { return Id == id ? this : null; }

        public void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }

        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }

        /// <summary>Raises Click and the click listener, as a tap does.</summary>
        public bool PerformClick()
        {
            click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
            return click != null || clickListener != null;
        }

        /// <summary>Hands a touch to the touch listener.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Only this view's own touch listener is asked, and false comes back when none is set.
            // In Android, an event the listener does not consume goes on to OnTouchEvent, and a
            // ViewGroup first offers it to its children.
            return touchListener != null && touchListener.OnTouch(this, e);
        }

        public void SetBackgroundColor(Color color)
        {
            if (Background is ColorDrawable drawable)
                drawable.Color = color;
            else
                Background = new ColorDrawable(color);
        }

        /// <summary>
        /// X here is only TranslationX, whereas Android adds the view's laid-out left edge.
        /// </summary>
        public float GetX() { return TranslationX; }
        public void SetX(float x) { TranslationX = x; }

        /// <summary>
        /// These members do nothing or return fixed values. Android moves focus only when it can,
        /// reports real scroll limits, measures, keeps padding and runs animations.
        /// </summary>
        public bool RequestFocus() { return true; }
        public bool CanScrollVertically(int direction) { return false; }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public void SetFadingEdgeLength(int length) { }
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void StartAnimation(Android.Views.Animations.Animation animation) { }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public abstract class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount { get { return children.Count; } }

        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        /// <summary>
        /// A child that already has a parent is added again without complaint, where Android
        /// throws.
        /// </summary>
        public void AddView(View child) { children.Add(child); }

        public void RemoveView(View view) { children.Remove(view); }

        public void RemoveAllViews() { children.Clear(); }

        internal override View Find(int id)
        {
            return base.Find(id) ?? children.ToList().Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private readonly Context context;

        private LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public static LayoutInflater FromContext(Context context) { return From(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        /// <summary>Builds the view tree of a layout file; attached to root (and root returned) when attachToRoot.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(ResourceTable.Layout(resource));
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        private View Create(XElement element)
        {
            var type = ViewType(element.Name.LocalName);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            // Attributes are passed to the constructor as null, and only id, text, visibility and
            // a dp, dip or px layout_width are read. Android hands every attribute to the view's
            // constructor and applies them all.
            var view = (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, null }) : Activator.CreateInstance(type, context));

            var id = (string)element.Attribute(XName.Get("id", AndroidNs));
            if (id != null)
                view.Id = ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)element.Attribute(XName.Get("text", AndroidNs));
            if (text != null && view is Android.Widget.TextView textView)
                textView.Text = text;
            switch ((string)element.Attribute(XName.Get("visibility", AndroidNs)))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            var width = (string)element.Attribute(XName.Get("layout_width", AndroidNs));
            if (width != null && (width.EndsWith("dp") || width.EndsWith("dip") || width.EndsWith("px")) && float.TryParse(width.TrimEnd('d', 'i', 'p', 'x'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size))
                view.Width = (int)(width.EndsWith("px") ? size : size * context.Resources.DisplayMetrics.Density);

            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(child));
            return view;
        }

        /// <summary>Simple tags come from Android.Widget/Views/Webkit; dotted tags match a View subclass by full name, else by its last segment.</summary>
        private static Type ViewType(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var known))
                    return known;
                Type type;
                if (!tag.Contains("."))
                {
                    var own = typeof(View).Assembly;
                    type = own.GetType("Android.Widget." + tag) ?? own.GetType("Android.Views." + tag) ?? own.GetType("Android.Webkit." + tag);
                }
                else
                {
                    var views = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
                    var last = tag.Substring(tag.LastIndexOf('.') + 1);
                    // Tags match case-insensitively, falling back to any View subclass with the
                    // same last name. Android loads only the exactly named class.
                    type = views.FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase))
                        ?? views.FirstOrDefault(t => string.Equals(t.Name, last, StringComparison.OrdinalIgnoreCase));
                }
                if (type == null)
                    throw new InvalidOperationException("No view type for layout tag <" + tag + ">");
                return types[tag] = type;
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1
    }

    public interface IInterpolator
    {
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public abstract class Animation : Java.Lang.Object
    {
        public bool FillAfter { get; set; }
        public bool FillEnabled { get; set; }
        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public long Duration { get; set; }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
    }
}
