// Stand-in for Java.Net (Xamarin.Android's Java peer types): real connections, but only to this machine through Android.Host.Network.HostMap.
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using IOException = Java.IO.IOException;

namespace Java.Net
{
    /// <summary>
    /// Connection failures, timeouts included, surface as plain Java.IO.IOException, not Java's
    /// SocketTimeoutException or UnknownHostException, and URLConnection accepts only http and
    /// buffers the whole body before returning it.
    /// </summary>
    public abstract class SocketAddress : Java.Lang.Object
    {
    }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string host, int port)
        {
            HostName = host;
            Port = port;
        }

        public string HostName { get; private set; }
        public int Port { get; private set; }
    }

    public class Socket : Java.Lang.Object
    {
        private readonly TcpClient client = new TcpClient();

        /// <summary>
        /// Connects to the HostMap address of the host; an unmapped host fails like an unknown one.
        /// </summary>
        public void Connect(SocketAddress endpoint, int timeout)
        {
            var address = (InetSocketAddress)endpoint;
            int port = address.Port;
            string host = Android.Host.Network.Resolve(address.HostName, ref port, true);
            try
            {
                // A timeout of 0, which Java treats as no limit, fails here unless the connect has
                // already completed.
                if (!client.ConnectAsync(host, port).Wait(timeout))
                    throw new IOException("failed to connect to " + address.HostName + " after " + timeout + "ms");
            }
            catch (System.AggregateException e)
            {
                throw new IOException(e.InnerException.Message);
            }
        }

        public void Close() { client.Close(); }

        public override void Dispose() { client.Dispose(); }
    }

    public class URL : Java.Lang.Object
    {
        private readonly string spec;

        public URL(string spec) { this.spec = spec; }

        public URLConnection OpenConnection() { return new URLConnection(spec); }
    }

    public class URLConnection : Java.Lang.Object
    {
        private static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });
        private readonly string spec;

        internal URLConnection(string spec) { this.spec = spec; }

        /// <summary>
        /// Downloads the whole resource; only http on this machine (after HostMap) is allowed.
        /// </summary>
        public Stream InputStream
        {
            get
            {
                var uri = new System.Uri(spec);
                int port = uri.Port;
                string host = Android.Host.Network.Resolve(uri.Host, ref port, false);
                if (uri.Scheme != "http")
                    throw new IOException("only http to this machine is allowed: " + spec);
                var target = new System.UriBuilder(uri) { Host = host, Port = port }.Uri;
                try
                {
                    return new MemoryStream(http.GetByteArrayAsync(target).GetAwaiter().GetResult());
                }
                catch (HttpRequestException e)
                {
                    throw new IOException(e.Message);
                }
            }
        }
    }
}
