// Stand-in for the Picasso image library (Square.Picasso): records what an ImageView loads and fetches http images from this machine only (Java.Net.URL).
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Square.Picasso
{
    public class Picasso : Java.Lang.Object
    {
        private static readonly Picasso instance = new Picasso();

        public static Picasso With(Context context) { return instance; }

        public RequestCreator Load(string path) { return new RequestCreator(path); }

        public RequestCreator Load(int resourceId) { return new RequestCreator("res:" + resourceId); }

        /// <summary>Cancels the view's request; the stand-in clears what it recorded in ImageSource.</summary>
        public void CancelRequest(ImageView view) { view.ImageSource = null; }
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly string source;

        internal RequestCreator(string source) { this.source = source; }

        public RequestCreator Fit() { return this; }

        public RequestCreator CenterInside() { return this; }

        /// <summary>
        /// Sets target.ImageSource; an http image is downloaded in the background and set on the UI
        /// thread. Failures are ignored, as a missing placeholder would be.
        /// </summary>
        public void Into(ImageView target)
        {
            target.ImageSource = source;
            if (source == null || !source.StartsWith("http"))
                return;

            Task.Run(() =>
            {
                try
                {
                    var ms = new MemoryStream();
                    new Java.Net.URL(source).OpenConnection().InputStream.CopyTo(ms);
                    var bytes = ms.ToArray();
                    var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                    Android.Host.Device.Post(() => target.SetImageBitmap(bitmap));
                }
                catch (System.Exception)
                {
                }
            });
        }
    }
}
