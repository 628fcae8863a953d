// Stand-in for the Android device itself: the UI thread, the activity stack, dialogs, started intents and the settings a headless host (runner or test) controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android.Host
{
    /// <summary>
    /// The device a host drives: start the app, pump and wait on the UI thread, press Back, answer dialogs and result requests.
    /// </summary>
    public static class Device
    {
        private static readonly object gate = new object();
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static Thread uiThread;
        private static bool busy;
        private static DateTime lastWork = DateTime.UtcNow;
        private static Activity pendingCaller;
        private static int pendingRequestCode;

        /// <summary>Folder for shared preferences and the external cache; settable before use.</summary>
        public static string DataDir { get; set; } = Path.Combine(Path.GetTempPath(), "sybedex-device");

        /// <summary>Package name the app sees as Context.PackageName; defaults to the manifest's package.</summary>
        public static string PackageName { get; set; } = ResourceTable.ManifestPackage();

        /// <summary>Answers for permission checks and requests; a missing key means Granted.</summary>
        public static Dictionary<string, Permission> Permissions { get; } = new Dictionary<string, Permission>();

        /// <summary>When true, Intent.ResolveActivity finds an app (turns the camera paths on).</summary>
        public static bool CameraAvailable { get; set; }

        /// <summary>The application object created by Launch.</summary>
        public static Application Application { get; private set; }

        /// <summary>The activity stack, bottom first.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();

        /// <summary>The top activity, or null.</summary>
        public static Activity Current { get { lock (Activities) return Activities.LastOrDefault(); } }

        /// <summary>Open dialogs, newest last.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>Implicit intents the app started (share, chooser, settings, camera, gallery, mail).</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        /// <summary>Intents the app broadcast (media scanner).</summary>
        public static List<Intent> Broadcasts { get; } = new List<Intent>();

        /// <summary>Exceptions thrown by work on the UI thread (also written to stderr).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>True on the UI thread.</summary>
        public static bool IsUiThread { get { return Thread.CurrentThread == uiThread; } }

        /// <summary>Creates the [Application] class of the app, calls its OnCreate and starts the MainLauncher activity, on the UI thread.</summary>
        public static void Launch(Assembly app)
        {
            ResourceTable.App = app;
            Post(() =>
            {
                var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                if (appType != null)
                {
                    Application = (Application)Activator.CreateInstance(appType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                        new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
                    Android.App.Application.Context = Application;
                    Application.OnCreate();
                }
                var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, main));
            });
        }

        /// <summary>Presses Back: the top activity's OnBackPressed, on the UI thread.</summary>
        public static void Back()
        {
            Post(() => Current?.OnBackPressed());
        }

        /// <summary>Answers the pending implicit StartActivityForResult (camera, gallery) with OnActivityResult on its caller.</summary>
        public static void DeliverResult(Result result, Intent data)
        {
            Post(() =>
            {
                var caller = pendingCaller;
                pendingCaller = null;
                caller?.DeliverResult(pendingRequestCode, result, data);
            });
        }

        /// <summary>Destroys all activities and clears dialogs, intents, the pending request and errors (between tests).</summary>
        public static void Reset()
        {
            Run(() =>
            {
                foreach (var activity in Activities.AsEnumerable().Reverse().ToList())
                {
                    try { activity.Destroy(); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
                lock (Activities) Activities.Clear();
                lock (Dialogs) Dialogs.Clear();
                StartedIntents.Clear();
                Broadcasts.Clear();
                pendingCaller = null;
            });
            lock (Errors) Errors.Clear();
        }

        /// <summary>The content view of an activity (what SetContentView set).</summary>
        public static View ContentView(Activity activity)
        {
            return activity.contentView;
        }

        /// <summary>Queues work for the UI thread.</summary>
        public static void Post(Action action)
        {
            lock (gate)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                    uiThread.Start();
                }
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs work on the UI thread and waits for it, rethrowing its exception.</summary>
        public static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>Runs a function on the UI thread and returns its result, rethrowing its exception.</summary>
        public static T Run<T>(Func<T> func)
        {
            if (IsUiThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                if (!done.Wait(60000))
                    throw new TimeoutException("UI thread busy for 60 s");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>Evaluates the condition on the UI thread until it is true or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (Run(condition))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the UI queue has been empty for quietMs; false on timeout.</summary>
        public static bool WaitIdle(int quietMs = 300, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                lock (gate)
                {
                    if (queue.Count == 0 && !busy && (DateTime.UtcNow - lastWork).TotalMilliseconds >= quietMs)
                        return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        internal static void RunOnUi(Action action)
        {
            if (IsUiThread)
                action();
            else
                Post(action);
        }

        private static void Loop()
        {
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    lock (Errors) Errors.Add(e);
                }
                finally
                {
                    lock (gate)
                    {
                        busy = false;
                        lastWork = DateTime.UtcNow;
                    }
                }
            }
        }

        internal static void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            if (intent.ActivityType == null)
            {
                StartedIntents.Add(intent);
                if (caller != null)
                {
                    pendingCaller = caller;
                    pendingRequestCode = requestCode;
                }
                return;
            }
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
                activity.Intent = intent;
                activity.caller = caller;
                activity.requestCode = requestCode;
                Current?.Pause();
                lock (Activities) Activities.Add(activity);
                activity.Create();
            });
        }

        internal static void Finished(Activity activity)
        {
            bool top = activity == Current;
            activity.Destroy();
            lock (Activities) Activities.Remove(activity);
            activity.caller?.DeliverResult(activity.requestCode, activity.resultCode, activity.resultData);
            if (top && Current != null && !Current.IsFinishing)
                Current.Resume();
        }
    }
}
