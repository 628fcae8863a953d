// Stand-in for Android.Util (Base64, display metrics, attribute sets) and Android.Text (TextUtils.TruncateAt).
using System;
using System.Text;

namespace Android.Util
{
    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        /// <summary>Base64 text as ASCII bytes; Default wraps lines at 76 characters with a trailing newline, as Android does.</summary>
        public static byte[] Encode(byte[] input, Base64Flags flags)
        {
            var text = Convert.ToBase64String(input);
            var wrapped = new StringBuilder();
            for (int i = 0; i < text.Length; i += 76)
                wrapped.Append(text, i, Math.Min(76, text.Length - i)).Append('\n');
            return Encoding.ASCII.GetBytes(wrapped.ToString());
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get { return 2f; } }
    }

    public interface IAttributeSet
    {
    }
}

namespace Android.Text
{
    public class TextUtils : Java.Lang.Object
    {
        public enum TruncateAt
        {
            None = 0,
            Marquee = 3
        }
    }
}
