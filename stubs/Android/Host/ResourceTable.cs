// Stand-in for Android's resource system: maps the app's generated SybeDex.Resource ids to the layout and colour files copied beside the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Host
{
    internal static class ResourceTable
    {
        private static Assembly app;
        private static Dictionary<string, int> colors;
        private static readonly Dictionary<int, XElement> layouts = new Dictionary<int, XElement>();

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>The app assembly; set by Device.Launch, else found among the loaded assemblies or loaded by name.</summary>
        internal static Assembly App
        {
            get { return app ?? (app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType("SybeDex.Resource") != null) ?? LoadApp()); }
            set { app = value; }
        }

        private static Assembly LoadApp()
        {
            try { return Assembly.Load(new AssemblyName("SybeDex")); }
            catch (IOException) { return null; }
        }

        private static FieldInfo[] Fields(string kind)
        {
            var type = App?.GetType("SybeDex.Resource+" + kind);
            return type == null ? new FieldInfo[0] : type.GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        internal static string Name(string kind, int id)
        {
            var field = Fields(kind).FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
            if (field == null)
                throw new ArgumentException("No Resource." + kind + " with id 0x" + id.ToString("x"));
            return field.Name;
        }

        internal static int Id(string kind, string name)
        {
            var field = Fields(kind).FirstOrDefault(f => f.Name == name);
            return field == null ? -1 : (int)field.GetValue(null);
        }

        internal static XElement Layout(int id)
        {
            lock (layouts)
            {
                if (!layouts.ContainsKey(id))
                    layouts[id] = XDocument.Load(Path.Combine(Folder, "layout", Name("Layout", id) + ".xml")).Root;
                return layouts[id];
            }
        }

        internal static int Color(int id)
        {
            lock (layouts)
            {
                if (colors == null)
                {
                    var values = XDocument.Load(Path.Combine(Folder, "values", "colors.xml")).Root.Elements("color")
                        .ToDictionary(e => (string)e.Attribute("name"), e => e.Value.Trim());
                    colors = values.ToDictionary(v => v.Key, v => Resolve(values, v.Value));
                }
            }
            return colors[Name("Color", id)];
        }

        private static int Resolve(Dictionary<string, string> values, string value)
        {
            return value.StartsWith("@color/") ? Resolve(values, values[value.Substring(7)]) : Android.Graphics.Color.ParseColor(value);
        }

        private static XElement Manifest()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            return File.Exists(path) ? XDocument.Load(path).Root : null;
        }

        internal static string ManifestPackage()
        {
            return (string)Manifest()?.Attribute("package") ?? "";
        }

        internal static string ManifestVersionName()
        {
            return (string)Manifest()?.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android")) ?? "1.0";
        }
    }
}
