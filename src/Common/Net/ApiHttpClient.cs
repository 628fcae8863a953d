using System.Net.Http;

namespace SybeDex.Common.Net
{
    /// <summary>
    /// Provides a singleton HttpClient
    /// </summary>
    public class ApiHttpClient : HttpClient
    {
        /// <summary>
        /// Singleton instance of the API http client
        /// </summary>
        public static ApiHttpClient Default { get; } = new ApiHttpClient();
    }
}
