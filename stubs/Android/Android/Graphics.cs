// Stand-in for Android.Graphics (+ .Drawables): colours, fonts and bitmaps as plain data; drawables record their colour, filter and alpha.
using System;
using System.Globalization;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int r, int g, int b, int a) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }

        public byte A { get { return (byte)(argb >> 24); } }
        public byte R { get { return (byte)(argb >> 16); } }
        public byte G { get { return (byte)(argb >> 8); } }
        public byte B { get { return (byte)argb; } }

        public static Color White { get { return new Color(255, 255, 255, 255); } }

        /// <summary>Accepts #RRGGBB and #AARRGGBB; anything else throws, as on Android.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red", which Android's parseColor also accepts, throw here.
            if (colorString == null || colorString.Length != 7 && colorString.Length != 9 || colorString[0] != '#'
                || !uint.TryParse(colorString.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var value))
                throw new ArgumentException("Unknown color: " + colorString);
            if (colorString.Length == 7)
                value |= 0xff000000;
            return new Color((int)(value >> 16), (int)(value >> 8), (int)value, (int)(value >> 24));
        }

        public static implicit operator int(Color c) { return c.argb; }

        public override string ToString() { return "#" + ((uint)argb).ToString("X8"); }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>A font handle; missing assets do not throw.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) { return new Typeface(); }
    }

    public class Paint : Java.Lang.Object
    {
    }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
    }

    public class Matrix : Java.Lang.Object
    {
        public bool PostRotate(float degrees) { return true; }
    }

    /// <summary>The encoded image bytes with the size read from a PNG header (0 otherwise); not decoded.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        internal byte[] data;

        public int Width { get; internal set; }
        public int Height { get; internal set; }

        /// <summary>
        /// Returns the source itself, ignoring region, matrix and filter; Android returns a new
        /// bitmap cropped to the region and transformed by the matrix.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) { return source; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Writes the bytes the bitmap was read from, whatever the format and quality; Android
            // re-encodes the pixels.
            stream.Write(data, 0, data.Length);
            return true;
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, null);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            return File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return Decode(buffer.ToArray(), null);
        }

        private static Bitmap Decode(byte[] bytes, Options opts)
        {
            bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
            // Any bytes, even ones that are not an image, give a bitmap here; Android's decoder
            // returns null for data it cannot decode.
            var bitmap = new Bitmap { data = bytes, Width = png ? BigEndian(bytes, 16) : 0, Height = png ? BigEndian(bytes, 20) : 0 };
            if (opts == null)
                return bitmap;
            opts.OutWidth = bitmap.Width;
            opts.OutHeight = bitmap.Height;
            // InSampleSize is ignored; Android scales the decoded size down by it.
            return opts.InJustDecodeBounds ? null : bitmap;
        }

        private static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutHeight { get; internal set; }
            public int OutWidth { get; internal set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>The last colour filter set, or null after ClearColorFilter.</summary>
        public Color? ColorFilter { get; private set; }
        public int Alpha { get; private set; } = 255;

        public void SetAlpha(int alpha) { Alpha = alpha; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; }
        public void ClearColorFilter() { ColorFilter = null; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }

        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }
}
