// Stand-in for Java.Text.SimpleDateFormat (Xamarin.Android's Java peer type): formats with the .NET custom format of the same pattern.
using Java.Util;

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        private readonly string pattern;

        public SimpleDateFormat(string pattern) { this.pattern = pattern; }

        public string Format(Date d) { return d.Value.ToString(pattern); }
    }
}
