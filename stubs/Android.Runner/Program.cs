// The runner that does the device's part: starts the app on the Android stand-in with the given device settings,
// prints the current screen as text and takes typed commands (tap, list row, pager page, spinner, dialog, refresh,
// back, a file for a camera/gallery request). The app's own console output (its log) goes to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.Locations;
using Android.Provider;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace Android.Runner
{
    public static class Program
    {
        private const string Usage = "options: --package NAME  --api URL  --host NAME=ADDR  --data DIR  --fresh  --location LAT,LON  --deny PERMISSION  --camera";
        private const string Commands = "commands: show | tap <id|text> | row <n> [listId] | page <n> [pagerId] | select <n> [spinnerId] | dialog <positive|negative|n|text> | refresh [id] | back | file <path> | wait [ms] | help | quit";
        private static readonly TextWriter screen = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };

        public static void Main(string[] args)
        {
            string data = null, temp = null, package = null, api = null, location = null;
            bool fresh = false, camera = false;
            var hosts = new List<string>();
            var denied = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--fresh": fresh = true; continue;
                    case "--camera": camera = true; continue;
                    case "--package" when value != null: package = value; break;
                    case "--api" when value != null: api = value; break;
                    case "--data" when value != null: data = value; break;
                    case "--host" when value != null && value.Contains('='): hosts.Add(value); break;
                    case "--location" when value != null && value.Contains(','): location = value; break;
                    case "--deny" when value != null: denied.Add(value); break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i] + "\n" + Usage);
                        Environment.Exit(2);
                        break;
                }
                i++;
            }

            // First, before anything opens the database: the app's SQLite file goes under the Personal folder
            // ($HOME/Documents on .NET, which must exist).
            if (data == null)
                data = temp = Directory.CreateTempSubdirectory("sybedex-").FullName;
            else if (fresh && Directory.Exists(data))
                Directory.Delete(data, true);
            data = Directory.CreateDirectory(data).FullName;
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Environment.SetEnvironmentVariable("HOME", data);

            Device.DataDir = data;
            if (package != null)
                Device.PackageName = package;
            if (api != null)
                SybeDex.SAL.ApiParserDWS.BaseUrl = api;
            foreach (var host in hosts)
                Network.HostMap[host.Substring(0, host.IndexOf('='))] = host.Substring(host.IndexOf('=') + 1);
            if (location != null)
                Network.Location = new Location(LocationManager.GpsProvider)
                {
                    Latitude = double.Parse(location.Split(',')[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(location.Split(',')[1], CultureInfo.InvariantCulture)
                };
            foreach (var permission in denied)
                Device.Permissions[permission.Contains('.') ? permission : "android.permission." + permission] = Permission.Denied;
            Device.CameraAvailable = camera;
            Console.SetOut(Console.Error);

            Device.Launch(typeof(SybeDex.Droid.Screens.Base.App).Assembly);
            Show();
            while (true)
            {
                screen.Write("> ");
                var line = Console.In.ReadLine();
                if (line == null)
                    break;
                if (Console.IsInputRedirected)
                    screen.WriteLine(line);
                line = line.Trim();
                if (line == "")
                    continue;
                if (line == "quit")
                    break;
                if (line == "help")
                {
                    screen.WriteLine(Commands + "\n" + Usage);
                    continue;
                }
                try
                {
                    var message = Execute(line);
                    if (message != null)
                        screen.WriteLine(message);
                    if (message == Commands)
                        continue;
                }
                catch (Exception e)
                {
                    screen.WriteLine("[error] " + e.GetType().Name + ": " + e.Message);
                }
                Show();
            }
            if (temp != null)
                try { Directory.Delete(temp, true); } catch (IOException) { }
            Environment.Exit(0);
        }

        /// <summary>Waits until the UI thread is idle (a few seconds at most), then prints the screen.</summary>
        private static void Show()
        {
            Device.WaitIdle(700, 8000);
            try
            {
                screen.Write(Device.Run(Screen.Text));
            }
            catch (Exception e)
            {
                screen.WriteLine("[error] " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Runs one command; returns a message for the user, or null.</summary>
        private static string Execute(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int n = args.Length > 0 && int.TryParse(args[0], out var number) ? number : -1;
            string id = args.Length > 1 ? args[1] : null;
            switch (words[0])
            {
                case "show":
                    return null;
                case "tap" when rest != "":
                    return Device.Run(() => Tap(rest));
                case "row" when n >= 0:
                    return Device.Run(() =>
                    {
                        var list = Find<ListView>(id, l => n < l.ChildCount);
                        if (list == null)
                            return "no such list or row";
                        Device.Post(() => list.PerformItemClick(list.GetChildAt(n), n, list.Adapter.GetItemId(n)));
                        return null;
                    });
                case "page" when n >= 0:
                    return Device.Run(() =>
                    {
                        var pager = Find<ViewPager>(id, p => n < p.ChildCount);
                        if (pager == null)
                            return "no such pager or page";
                        Device.Post(() => pager.CurrentItem = n);
                        return null;
                    });
                case "select" when n >= 0:
                    return Device.Run(() =>
                    {
                        var spinner = Find<Spinner>(id, p => n < p.ChildCount);
                        if (spinner == null)
                            return "no such spinner or row";
                        Device.Post(() => spinner.SetSelection(n));
                        return null;
                    });
                case "refresh":
                    return Device.Run(() =>
                    {
                        var layout = Find<SwipeRefreshLayout>(args.Length > 0 ? args[0] : null, l => true);
                        if (layout == null)
                            return "no refresh layout";
                        Device.Post(layout.PerformRefresh);
                        return null;
                    });
                case "dialog" when rest != "":
                    return AnswerDialog(rest, n);
                case "back":
                    Device.Back();
                    return null;
                case "file" when rest != "":
                    return DeliverFile(rest);
                case "wait":
                    Thread.Sleep(n >= 0 ? n : 1000);
                    return null;
                default:
                    return Commands;
            }
        }

        /// <summary>
        /// Finds a visible view by id name, else by text (exact, then contains), else by image source. The tap goes to the first clickable
        /// view from there up; reaching a list first means an item click on that row (a selection for a spinner).
        /// </summary>
        private static string Tap(string target)
        {
            var views = Visible().ToList();
            var found = views.FirstOrDefault(v => string.Equals(Screen.IdName(v.View), target, StringComparison.OrdinalIgnoreCase));
            if (found.View == null)
                found = views.FirstOrDefault(v => v.View is TextView t && string.Equals(Screen.Flat(t.Text), target, StringComparison.OrdinalIgnoreCase));
            if (found.View == null)
                found = views.FirstOrDefault(v => v.View is TextView t && Screen.Flat(t.Text).Contains(target, StringComparison.OrdinalIgnoreCase));
            if (found.View == null)
                found = views.FirstOrDefault(v => v.View is ImageView image && (image.ImageSource ?? "").Contains(target, StringComparison.OrdinalIgnoreCase));
            if (found.View == null)
                return "no visible view \"" + target + "\"";

            var chain = found.Path.Append(found.View).Reverse().ToList();
            for (int i = 0; i < chain.Count; i++)
            {
                if (chain[i] is AdapterView list && i > 0)
                {
                    var row = chain[i - 1];
                    int position = Enumerable.Range(0, list.ChildCount).First(p => list.GetChildAt(p) == row);
                    if (list is Spinner spinner)
                        Device.Post(() => spinner.SetSelection(position));
                    else
                        Device.Post(() => list.PerformItemClick(row, position, ((ListView)list).Adapter.GetItemId(position)));
                    return null;
                }
                if (chain[i].Clickable)
                {
                    var view = chain[i];
                    Device.Post(() => view.PerformClick());
                    return null;
                }
            }
            Device.Post(() => found.View.PerformClick());
            return "(not clickable)";
        }

        /// <summary>Presses a button or an item of the newest dialog.</summary>
        private static string AnswerDialog(string answer, int item)
        {
            Dialog dialog;
            lock (Device.Dialogs)
                dialog = Device.Dialogs.LastOrDefault();
            if (dialog == null)
                return "no dialog";
            var items = dialog.Items ?? new string[0];
            int which = answer == "positive" || string.Equals(answer, dialog.PositiveText, StringComparison.OrdinalIgnoreCase) ? -1
                : answer == "negative" || string.Equals(answer, dialog.NegativeText, StringComparison.OrdinalIgnoreCase) ? -2
                : item >= 0 && item < items.Length ? item
                : Array.FindIndex(items, i => string.Equals(i, answer, StringComparison.OrdinalIgnoreCase));
            if (which == -1 && dialog.PositiveText == null || which == -2 && dialog.NegativeText == null || which < -2)
                return "no such button or item";
            dialog.Click(which);
            return null;
        }

        /// <summary>
        /// Answers the pending camera/gallery request with a file. A capture request writes to its ExtraOutput uri
        /// (a FileProvider content://authority/root/path or a file uri), so the file is copied there first.
        /// </summary>
        private static string DeliverFile(string path)
        {
            path = Path.GetFullPath(path);
            if (!System.IO.File.Exists(path))
                return "no file " + path;
            var request = Device.StartedIntents.LastOrDefault();
            if (request == null)
                return "no request";
            if ((request.Action == MediaStore.ActionImageCapture || request.Action == MediaStore.ActionVideoCapture)
                && Screen.Extras(request.Extras).TryGetValue(MediaStore.ExtraOutput, out var value) && value is Android.Net.Uri output)
            {
                var target = output.Scheme == "content" && output.Path.StartsWith("/root/") ? output.Path.Substring("/root".Length) : output.Path;
                System.IO.File.Copy(path, target, true);
            }
            Device.DeliverResult(Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path))));
            return null;
        }

        private static IEnumerable<(View View, View[] Path)> Visible()
        {
            var activity = Device.Current;
            return activity == null ? Enumerable.Empty<(View, View[])>() : Screen.Visible(Device.ContentView(activity), new View[0]);
        }

        /// <summary>The first visible view of type T that fits (has row or page n), with the given id name when one is given.</summary>
        private static T Find<T>(string id, Func<T, bool> fits) where T : View
        {
            return Visible().Select(v => v.View).OfType<T>()
                .FirstOrDefault(v => fits(v) && (id == null || string.Equals(Screen.IdName(v), id, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
