// Stand-in for Android.App: activities with a headless lifecycle driven by Android.Host.Device, the application, fragments and dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Context
    {
        private static Context context;

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The application context; Device.Launch sets it to the app's own Application.</summary>
        public static Context Context
        {
            get { return context ?? (context = new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)); }
            internal set { context = value; }
        }

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        internal View contentView;
        internal Activity caller;
        internal int requestCode;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        private bool resumed;
        private FragmentManager fragmentManager;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public IWindowManager WindowManager { get { return new DefaultWindowManager(); } }

        public FragmentManager FragmentManager { get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }

        public virtual void OnBackPressed() { Finish(); }
        public virtual void OnLowMemory() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void SetContentView(int layoutResID) { contentView = LayoutInflater.From(this).Inflate(layoutResID, null); }

        public void SetContentView(View view) { contentView = view; }

        public View FindViewById(int id) { return contentView?.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void StartActivityForResult(Intent intent, int requestCode) { Device.StartActivity(this, intent, requestCode); }

        public void RunOnUiThread(Action action) { Device.RunOnUi(action); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        /// <summary>Marks the activity finishing; the device then pauses and destroys it and returns any result to its caller.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Device.Post(() => Device.Finished(this));
        }

        internal void Create()
        {
            OnCreate(null);
            if (IsFinishing)
                return;
            OnStart();
            Resume();
            OnWindowFocusChanged(true);
        }

        internal void Resume()
        {
            if (resumed)
                return;
            resumed = true;
            OnResume();
        }

        internal void Pause()
        {
            if (!resumed)
                return;
            resumed = false;
            OnPause();
        }

        internal void Destroy()
        {
            Pause();
            OnDestroy();
        }

        internal void DeliverResult(int code, Result result, Intent data) { OnActivityResult(code, result, data); }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }

        public Activity Activity { get; internal set; }

        public Bundle Arguments { get; set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }

        public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(activity); }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly List<KeyValuePair<int, Fragment>> replacements = new List<KeyValuePair<int, Fragment>>();

        internal FragmentTransaction(Activity activity) { this.activity = activity; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            replacements.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            return this;
        }

        /// <summary>On the UI thread: creates each fragment's view and puts it in place of the container's children.</summary>
        public int Commit()
        {
            Device.Post(() =>
            {
                foreach (var replacement in replacements)
                {
                    var container = activity.FindViewById<ViewGroup>(replacement.Key);
                    var fragment = replacement.Value;
                    fragment.Activity = activity;
                    fragment.OnCreate(null);
                    var view = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
                    container.RemoveAllViews();
                    if (view != null)
                        container.AddView(view);
                }
            });
            // This stub always returns 0. On Android, commit returns a negative number unless the
            // transaction was added to the back stack.
            return 0;
        }
    }

    /// <summary>A dialog as a host sees it: its texts, and Click to press a button or an item.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal EventHandler<DialogClickEventArgs> positive, negative, items;

        internal Dialog() { }

        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string[] Items { get; internal set; }
        public string PositiveText { get; internal set; }
        public string NegativeText { get; internal set; }
        public bool Cancelable { get; internal set; } = true;

        public void Show()
        {
            lock (Device.Dialogs)
                if (!Device.Dialogs.Contains(this))
                    Device.Dialogs.Add(this);
        }

        /// <summary>Host: presses -1 positive, -2 negative or item n; closes the dialog and calls its handler on the UI thread.</summary>
        public void Click(int which)
        {
            lock (Device.Dialogs)
                Device.Dialogs.Remove(this);
            var handler = which == -1 ? positive : which == -2 ? negative : items;
            if (handler != null)
                Device.Post(() => handler(this, new DialogClickEventArgs(which)));
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog() { }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored in this stub. Android uses it to choose the dialog's theme.
            /// </summary>
            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.items = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.PositiveText = text; dialog.positive = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.NegativeText = text; dialog.negative = handler; return this; }
            /// <summary>
            /// Each call returns the same dialog object the builder has been filling in, unlike
            /// Android, which builds a new dialog on every call. Calling Create or Show twice gives
            /// one shared dialog, and its setters still change it.
            /// </summary>
            public AlertDialog Create() { return dialog; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}
