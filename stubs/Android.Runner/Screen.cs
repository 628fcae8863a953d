// The runner that does the device's part: this file turns the current screen (views, dialogs, started intents, errors) into text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Runner
{
    internal static class Screen
    {
        private static readonly Dictionary<int, string> idNames = typeof(SybeDex.Resource.Id)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);
        private static int intentsShown, errorsShown;

        /// <summary>The id name of a view, or null.</summary>
        internal static string IdName(View view)
        {
            return idNames.TryGetValue(view.Id, out var name) ? name : null;
        }

        /// <summary>Every visible view under view (itself first) with its ancestors; of a pager only the current page.</summary>
        internal static IEnumerable<(View View, View[] Path)> Visible(View view, View[] path)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return (view, path);
            var inner = path.Append(view).ToArray();
            var children = view is ViewPager pager ? new[] { pager.GetChildAt(pager.CurrentItem) }
                : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToArray() : new View[0];
            foreach (var child in children)
                foreach (var found in Visible(child, inner))
                    yield return found;
        }

        /// <summary>The whole printout; call on the UI thread.</summary>
        internal static string Text()
        {
            var sb = new StringBuilder();
            var activity = Device.Current;
            sb.AppendLine("== " + (activity == null ? "(no activity)" : activity.GetType().Name));
            var lines = new List<string>();
            if (activity != null)
                Render(Device.ContentView(activity), 1, lines);
            lines.ForEach(l => sb.AppendLine(l));

            List<Dialog> dialogs;
            lock (Device.Dialogs)
                dialogs = Device.Dialogs.ToList();
            foreach (var dialog in dialogs)
            {
                sb.AppendLine("[dialog] " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " - " + Flat(dialog.Message)));
                for (int i = 0; dialog.Items != null && i < dialog.Items.Length; i++)
                    sb.AppendLine("  [" + i + "] " + dialog.Items[i]);
                if (dialog.PositiveText != null || dialog.NegativeText != null)
                    sb.AppendLine("  buttons: " + string.Join(", ", new[] { dialog.PositiveText == null ? null : "positive \"" + dialog.PositiveText + "\"",
                        dialog.NegativeText == null ? null : "negative \"" + dialog.NegativeText + "\"" }.Where(b => b != null)));
            }

            for (; intentsShown < Device.StartedIntents.Count; intentsShown++)
                sb.AppendLine("[intent] " + Describe(Device.StartedIntents[intentsShown]));
            List<Exception> errors;
            lock (Device.Errors)
                errors = Device.Errors.ToList();
            for (; errorsShown < errors.Count; errorsShown++)
                sb.AppendLine("[error] " + errors[errorsShown].GetType().Name + ": " + Flat(errors[errorsShown].Message));
            return sb.ToString();
        }

        private static void Render(View view, int depth, List<string> lines)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            var head = new string(' ', 2 * depth) + (IdName(view) == null ? "" : IdName(view) + " ") + view.GetType().Name + (view.Clickable ? " [tap]" : "");
            switch (view)
            {
                case WebView web:
                    lines.Add(head + " " + (web.Html != null ? "\"" + Short(StripTags(web.Html)) + "\"" : web.Url));
                    return;
                case AdapterView list:
                    lines.Add(head + " (" + list.ChildCount + " rows)");
                    int selected = (list as Spinner)?.SelectedItemPosition ?? -1;
                    for (int i = 0; i < list.ChildCount; i++)
                        lines.Add(new string(' ', 2 * depth + 2) + (i == selected ? "*" : "") + "[" + i + "] " + RowText(list.GetChildAt(i)));
                    return;
                case ViewPager pager:
                    lines.Add(head + " (page " + pager.CurrentItem + " of " + pager.ChildCount + ")");
                    for (int i = 0; i < pager.ChildCount; i++)
                    {
                        lines.Add(new string(' ', 2 * depth + 2) + (i == pager.CurrentItem ? "*" : "") + "[" + i + "] " + pager.Adapter?.GetPageTitleFormatted(i));
                        if (i == pager.CurrentItem)
                            Render(pager.GetChildAt(i), depth + 2, lines);
                    }
                    return;
                case ViewGroup group:
                    var inner = new List<string>();
                    for (int i = 0; i < group.ChildCount; i++)
                        Render(group.GetChildAt(i), depth + 1, inner);
                    if (view.Clickable || (IdName(view) != null && inner.Count > 0))
                        lines.Add(head);
                    else
                        inner = inner.Select(l => l.Substring(2)).ToList();
                    lines.AddRange(inner);
                    return;
            }
            var shown = view is TextView text && !string.IsNullOrEmpty(text.Text) ? "\"" + Flat(text.Text) + "\"" : (view as ImageView)?.ImageSource;
            if (shown != null || view.Clickable)
                lines.Add(head + (shown == null ? "" : " " + shown));
        }

        /// <summary>The texts of a row, or its images when it has no text.</summary>
        private static string RowText(View row)
        {
            var views = Visible(row, new View[0]).Select(v => v.View).ToList();
            var texts = views.OfType<TextView>().Where(t => !string.IsNullOrEmpty(t.Text)).Select(t => Flat(t.Text)).ToList();
            return string.Join(" | ", texts.Count > 0 ? texts : views.OfType<ImageView>().Select(i => i.ImageSource).Where(s => s != null));
        }

        private static string Describe(Intent intent)
        {
            var parts = new List<string> { "action=" + intent.Action };
            if (intent.Type != null)
                parts.Add("type=" + intent.Type);
            if (intent.Data != null)
                parts.Add("data=" + intent.Data);
            foreach (var extra in Extras(intent.Extras))
                parts.Add(extra.Key + "=" + (extra.Value is Intent inner ? "(" + Describe(inner) + ")" : Short(Flat(Convert.ToString(extra.Value)))));
            return string.Join(", ", parts);
        }

        /// <summary>The values of a bundle (the stand-in's Bundle keeps them in a private dictionary).</summary>
        internal static Dictionary<string, object> Extras(Bundle bundle)
        {
            return (Dictionary<string, object>)typeof(Bundle).GetField("values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bundle);
        }

        private static string StripTags(string html)
        {
            html = Regex.Replace(html, @"<(script|style)\b.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Flat(Regex.Replace(html, "<[^>]*>", " ")));
        }

        internal static string Flat(string text)
        {
            return Regex.Replace(text ?? "", @"\s+", " ").Trim();
        }

        private static string Short(string text)
        {
            return text.Length <= 200 ? text : text.Substring(0, 200) + "...";
        }
    }
}
