// Stand-in for Java.IO (Xamarin.Android's Java peer types) on top of System.IO.
using System.IO;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }

        /// <summary>
        /// 0 when the file does not exist, as in Java.
        /// </summary>
        public long Length()
        {
            return System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;
        }

        public bool Mkdirs()
        {
            if (Directory.Exists(Path))
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>
        /// Creates the empty file "&lt;prefix&gt;&lt;random&gt;&lt;suffix&gt;" in directory, or in the temp
        /// folder when directory is null.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            string folder = directory != null ? directory.Path : System.IO.Path.GetTempPath();
            string path = System.IO.Path.Combine(folder, prefix + System.Random.Shared.NextInt64(long.MaxValue) + (suffix ?? ".tmp"));
            try
            {
                using (new FileStream(path, FileMode.CreateNew)) { }
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message);
            }
            return new File(path);
        }

        public override string ToString() { return Path; }
    }

    public abstract class InputStream : Java.Lang.Object
    {
        public abstract int Read(byte[] b);
        public abstract void Close();
    }

    public class FileInputStream : InputStream
    {
        private readonly Stream stream;

        public FileInputStream(File f)
        {
            try
            {
                stream = System.IO.File.OpenRead(f.Path);
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message);
            }
        }

        /// <summary>
        /// Returns -1 at the end of the file, as in Java.
        /// </summary>
        public override int Read(byte[] b)
        {
            int n = stream.Read(b, 0, b.Length);
            return n == 0 && b.Length > 0 ? -1 : n;
        }

        public override void Close() { stream.Dispose(); }

        public override void Dispose() { stream.Dispose(); }
    }
}
