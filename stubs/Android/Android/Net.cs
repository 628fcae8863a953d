// Stand-in for Android.Net: Uri parsed in plain C#, connectivity read from the host settings (Android.Host.Network).
using Android.OS;
using File = Java.IO.File;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }

        public ConnectivityType Type { get; private set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get { return Android.Host.Network.Type == null ? null : new NetworkInfo(Android.Host.Network.Type.Value); }
        }
    }

    public class Uri : Java.Lang.Object, IParcelable
    {
        private string uriString;

        private Uri() { }

        public string Scheme { get; private set; }
        public string Authority { get; private set; }
        /// <summary>
        /// Decoded path; null for an opaque uri such as "package:nl.example".
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// A plain absolute path ("/tmp/x.jpg") is taken as a file uri, so it resolves to that file.
        /// </summary>
        public static Uri Parse(string uriString)
        {
            // Android leaves such a string without a scheme; here it gains the file scheme.
            if (uriString.StartsWith("/"))
                return Parse("file://" + uriString);

            var uri = new Uri { uriString = uriString };
            string rest = uriString;
            int colon = rest.IndexOf(':');
            if (colon > 0 && rest.IndexOfAny(new[] { '/', '?', '#' }, 0, colon) < 0)
            {
                uri.Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
            }
            int end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
                rest = rest.Substring(0, end);
            if (rest.StartsWith("//"))
            {
                int slash = rest.IndexOf('/', 2);
                uri.Authority = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            if (uri.Scheme == null || uri.Authority != null || rest.StartsWith("/"))
                uri.Path = System.Uri.UnescapeDataString(rest);
            return uri;
        }

        public static Uri FromFile(File file)
        {
            // The path is not percent-encoded, so a '?' or '#' in a file name cuts the path short;
            // Android's Uri.fromFile encodes it.
            return Parse("file://" + file.AbsolutePath);
        }

        public override string ToString() { return uriString; }
    }
}
