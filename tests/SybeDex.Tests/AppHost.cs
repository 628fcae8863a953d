// Test host: starts the club service stand-in on a free port of 127.0.0.1, points the app and the
// stand-in device at it, and starts the app from its launcher as the runner does.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Activity = Android.App.Activity;
using Android.Host;
using Android.Views;
using Android.Widget;
using SybeDex.Droid.Screens.Base;
using SybeDex.SAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SybeDex.Tests
{
    public static class AppHost
    {
        public const string ClubPackage = "nl.example.my_club";
        public const string UniversalPackage = "nl.example.clubapp2";
        public static string Url;
        public static string Home;
        private static Process service;
        private static string root, config;

        public static void Init()
        {
            if (service != null)
                return;
            root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SybeDex.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var dll = Path.Combine(root, "stubs", "ClubApi", "bin", config, "net10.0", "ClubApi.dll");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + Url.TrimEnd('/')) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(dll) };
            service = Process.Start(info);
            service.BeginOutputReadLine();
            service.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { service.Kill(); } catch { } };
            using (var http = new HttpClient())
            {
                for (var i = 0; i < 300; i++)
                {
                    try { if (http.GetAsync(Url + "proefabbo").Result.IsSuccessStatusCode) break; }
                    catch { }
                    Thread.Sleep(100);
                }
            }
            // The app keeps its SQLite file in the Personal folder ($HOME/Documents on .NET).
            Home = Path.Combine(Path.GetTempPath(), "sybedex-tests-" + port);
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            Device.DataDir = Path.Combine(Home, "device");
            ApiParserDWS.BaseUrl = Url;
            Network.HostMap["google.com"] = "127.0.0.1:" + port;
        }

        /// <summary>A fresh start from the launcher: no saved settings, the given package.</summary>
        public static void Start(string package, bool termsAccepted = true)
        {
            Init();
            Device.Reset();
            Device.Permissions.Clear();
            Network.Type = Android.Net.ConnectivityType.Wifi;
            var prefs = Path.Combine(Device.DataDir, "shared_prefs");
            if (Directory.Exists(prefs))
                Directory.Delete(prefs, true);
            App.ClubCode = null;
            App.IsUniversal = false;
            Device.PackageName = package;
            if (termsAccepted)
                Prefs().Edit().PutString(AppConstants.VIEWEDCONDITIONS, "true").Commit();
            Device.Launch(typeof(App).Assembly);
        }

        /// <summary>
        /// A new device: the runner (stubs/Android.Runner) in a process of its own, on a fresh data folder, starts the club
        /// build against the service with these options; returns the screens it printed for the commands.
        /// </summary>
        public static string RunNewDevice(string options, params string[] commands)
        {
            Init();
            var dll = Path.Combine(root, "stubs", "Android.Runner", "bin", config, "net10.0", "Android.Runner.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --package " + ClubPackage + " --api " + Url + " " + options) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var runner = Process.Start(info))
            {
                runner.BeginErrorReadLine();
                runner.StandardInput.WriteLine(string.Join("\n", commands) + "\nquit");
                var screens = runner.StandardOutput.ReadToEnd();
                runner.WaitForExit();
                return screens;
            }
        }

        /// <summary>The app's settings (AppUtils.LoadSetting/SaveSetting).</summary>
        public static Android.Content.ISharedPreferences Prefs()
        {
            return Application.Context.GetSharedPreferences(AppConstants.PREFSKEY, Android.Content.FileCreationMode.Private);
        }

        /// <summary>Waits until an activity of type T is on top.</summary>
        public static T WaitFor<T>(int timeoutMs = 30000) where T : Activity
        {
            Assert.True(Device.WaitFor(() => Device.Current is T && Device.Current.IsFinishing == false, timeoutMs), typeof(T).Name + " not shown; now " + Device.Current);
            Device.WaitIdle();
            return (T)Device.Current;
        }

        /// <summary>Waits for an open dialog and returns it.</summary>
        public static Dialog WaitDialog(int timeoutMs = 30000)
        {
            Assert.True(Device.WaitFor(() => Device.Dialogs.Count > 0, timeoutMs), "no dialog");
            return Device.Run(() => Device.Dialogs.Last());
        }

        /// <summary>Starts the club build and waits for the main screen.</summary>
        public static MainActivity StartMain()
        {
            Start(ClubPackage);
            var banner = WaitFor<Activity>();
            return WaitFor<MainActivity>(40000);
        }

        public static T Find<T>(View root, int id) where T : View
        {
            return Device.Run(() => root.FindViewById<T>(id));
        }

        /// <summary>The texts of all visible TextViews under root.</summary>
        public static string Texts(View root)
        {
            return Device.Run(() => string.Join("\n", Walk(root).OfType<TextView>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t))));
        }

        /// <summary>Binds row `to` into the view made for row `from`, as a list reuses a row scrolled out of sight.</summary>
        public static View Recycle(BaseAdapter adapter, ListView list, int from, int to)
        {
            return Device.Run(() => adapter.GetView(to, adapter.GetView(from, null, list), list));
        }

        /// <summary>What the visible image views with this id under root were last given.</summary>
        public static string[] Images(View root, int id)
        {
            return Device.Run(() => Walk(root).Where(v => v.Id == id).Select(v => ((ImageView)v).ImageSource).ToArray());
        }

        public static System.Collections.Generic.IEnumerable<View> Walk(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Walk(group.GetChildAt(i)))
                        yield return child;
        }
    }
}
