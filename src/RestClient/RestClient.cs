/*
 * Sends HTTP requests to a REST API and turns the replies into UTF-8 text, optionally deserialized
 * into a typed object. RestClient carries the Accept, Content-Type, API key and request and
 * response formats set at construction. Execute sends GET, POST and PUT through ApiWebClient and
 * hands DELETE to WebRequestExecute, which builds an HttpWebRequest in RequestExecute. Depending
 * on the path and RequestFormat, a body goes out as JSON, XML, base64 of a stream, or a raw
 * string. RestResponse captures the reply text, including error bodies on the HttpWebRequest path,
 * and RestResponse<T> deserializes it, appending the raw text to any error it raises.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SybeDex.Common.Net;
using Newtonsoft.Json;
using System.Diagnostics;

namespace SybeDex.RestClient
{
    /// <summary>
    /// Client for communicating with the rest api
    /// </summary>
    public class RestClient
    {
        /// <summary>
        /// Overwritten by Execute and ExecuteAndGetBytes on every call. The HttpWebRequest path
        /// builds its URL from its baseUrl argument instead.
        /// </summary>
        public string BaseUrl { get; set; }
        /// <summary>
        /// Selects how Execute and RequestExecute encode a POST or PUT body.
        /// </summary>
        public DataFormat RequestFormat { get; set; }
        public string Accept { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// Sent as the x-apikey header, by Execute only and only when non-empty.
        /// </summary>
        public string ApiKey { get; set; }
        /// <summary>
        /// Passed to RestResponse, where it controls the typed deserialization done for
        /// Execute&lt;T&gt;.
        /// </summary>
        public DataFormat ResponseFormat { get; set; }

        public RestClient(string accept, string contentType, string apikey, DataFormat requestFormat = DataFormat.Json, DataFormat responseFormat = DataFormat.Json)
        {
            Accept = accept;
            ContentType = contentType;
            RequestFormat = requestFormat;
            ResponseFormat = responseFormat;
            ApiKey = apikey;
        }

        public RestResponse Execute(string baseUrl, HttpMethod method, string resource, object body = null, NameValueCollection headers = null, ICredentials credentials = null)
        {
            BaseUrl = baseUrl;

            byte[] stringDataBytes;
            using (var client = new ApiWebClient(30000))
            {
                if (credentials != null) client.Credentials = credentials;
                // Caller headers go in first, and Content-Type, Accept and x-apikey are then added
                // on top of them.
                if (headers != null)
                    client.Headers.Add(headers);

                client.Headers.Add("Content-Type", ContentType);
                client.Headers.Add("Accept", Accept);
                if (!String.IsNullOrEmpty(ApiKey)) client.Headers.Add("x-apikey", ApiKey);

                if (method == HttpMethod.Post || method == HttpMethod.Put)
                {
                    // POST and PUT require a body. A null body throws before any request is sent.
                    if (body == null) throw new Exception("No body given");
                    switch (RequestFormat)
                    {
                        case DataFormat.Json:
                            // JSON format serializes the object and uploads its UTF-8 bytes to
                            // BaseUrl/resource with the matching verb.
                            var value = JsonConvert.SerializeObject(body);
                            byte[] jsonData = Encoding.UTF8.GetBytes(value);
                            stringDataBytes = client.UploadData($"{BaseUrl}/{resource}", method == HttpMethod.Post ? "POST" : "PUT", jsonData);
                            break;
                        default:
                            // Any other format treats body as a string. A non-string body becomes
                            // null here, and Encoding.GetBytes then throws ArgumentNullException.
                            byte[] bytes = Encoding.UTF8.GetBytes(body as string);
                            stringDataBytes = client.UploadData($"{BaseUrl}/{resource}", method == HttpMethod.Post ? "POST" : "PUT", bytes);
                            break;
                    }
                }
                else if (method == HttpMethod.Delete)
                {
                    // DELETE takes the HttpWebRequest path and returns its response directly. It
                    // keeps the caller's headers but passes no credentials, and no x-apikey header
                    // is sent.
                    return WebRequestExecute(baseUrl, HttpMethod.Delete, resource, null, headers, null);
                }
                else
                {
                    // Every other method, GET included, is a plain download of BaseUrl/resource.
                    stringDataBytes = client.DownloadData($"{BaseUrl}/{resource}");
                }
            }

            // Reached for GET, POST and PUT. The raw reply bytes are decoded as UTF-8 text.
            return new RestResponse().FromByteArray(stringDataBytes,ResponseFormat);
        }

        /// <summary>
        /// Returns the raw reply bytes. It downloads with GET whatever method is passed, sends no
        /// body and adds no x-apikey header.
        /// </summary>
        public byte[] ExecuteAndGetBytes(string baseUrl, HttpMethod method, string resource, object body = null, NameValueCollection headers = null, ICredentials credentials = null)
        {
            BaseUrl = baseUrl;

            byte[] stringDataBytes;
            using (var client = new WebClient())
            {
                if (credentials != null) client.Credentials = credentials;
                if (headers != null)
                    client.Headers.Add(headers);

                client.Headers.Add("Content-Type", ContentType);
                client.Headers.Add("Accept", Accept);

                stringDataBytes = client.DownloadData($"{BaseUrl}/{resource}");
            }

            return stringDataBytes;
        }

        public RestResponse WebRequestExecute(string baseUrl, HttpMethod method, string resource, object body = null, NameValueCollection headers = null, ICredentials credentials = null)
        {
            // Joins base and resource with a slash, so a baseUrl ending in a slash yields a double
            // slash.
            var url = $"{baseUrl}/{resource}";
            return RequestExecute(url, method, body, headers, credentials);
        }

        /// <summary>
        /// Builds and sends the request with HttpWebRequest. The headers and credentials are set
        /// before a POST or PUT body is written.
        /// </summary>
        public RestResponse RequestExecute(string url, HttpMethod method, object body = null, NameValueCollection headers = null, ICredentials credentials = null)
        {
            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Accept = Accept;
            request.ContentType = ContentType;
            // An unknown enum value makes GetHttpMethodText throw before any network activity.
            request.Method = GetHttpMethodText(method);

            if (headers != null)
                request.Headers.Add(headers);

            if (credentials != null)
                request.Credentials = credentials;

            if (method == HttpMethod.Post || method == HttpMethod.Put)
            {
                if (body == null) throw new Exception("No body given");
                // Opening the request stream happens before the body is written, so the method,
                // content type and headers above have to be set by now.
                var requestStream = request.GetRequestStream();
                switch (RequestFormat)
                {
                    case DataFormat.Json:
                        var value = JsonConvert.SerializeObject(body);
                        byte[] jsonData = new UTF8Encoding().GetBytes(value);
                        requestStream.Write(jsonData, 0, jsonData.Length);
                        break;
                    case DataFormat.Xml:
                        // XML writes straight into the request stream, using a serializer built
                        // for the body's runtime type.
                        var serializer = new XmlSerializer(body.GetType());
                        serializer.Serialize(requestStream, body);
                        break;
                    case DataFormat.None:
                        // With no format, only a Stream body is sent, base64-encoded. Any other
                        // body leaves the request body empty.
                        if (body is Stream) {
                            var bytesToPost = body as Stream;
                            var transform = new System.Security.Cryptography.ToBase64Transform();
                            int inputOffset = 0;
                            int inputBlockSize = transform.InputBlockSize;
                            var outputBytes = new byte[transform.OutputBlockSize];
                            var memoryStream = new MemoryStream();
                            // The whole stream is buffered in memory first, so its length is known
                            // for the block loop.
                            bytesToPost.CopyTo(memoryStream);
                            var buffer = memoryStream.ToArray();
                            // ToBase64Transform takes 3-byte input blocks and yields 4 characters
                            // for each. For 10 bytes the loop handles offsets 0, 3 and 6 and
                            // writes 12 characters, then the final call encodes the last byte as 4
                            // padded characters, 16 in all. The strict > leaves 1 to 3 bytes (0
                            // for an empty stream) for TransformFinalBlock, so 9 bytes give two
                            // loop blocks and a full final block.
                            while(buffer.Length - inputOffset > inputBlockSize) {
                                transform.TransformBlock(buffer, inputOffset, transform.InputBlockSize, outputBytes, 0);
                                inputOffset += transform.InputBlockSize;
                                requestStream.Write(outputBytes, 0, transform.OutputBlockSize);
                            }
                            outputBytes = transform.TransformFinalBlock(buffer, inputOffset, buffer.Length - inputOffset);
                            requestStream.Write(outputBytes, 0, outputBytes.Length);
                        }
                        break;
                    default:
                        throw new Exception("Invalid requestFormat");
                }
                // Closing the request stream completes the body before RestResponse.Execute calls
                // GetResponse.
                requestStream.Close();
            }

            return new RestResponse().Execute(request, ResponseFormat);
            
        }

		/// <summary>
		/// Maps the four supported verbs to their HTTP method strings. Any other value throws.
		/// </summary>
		private static string GetHttpMethodText(HttpMethod method) 
		{
			switch (method) 
			{
				case HttpMethod.Get: return "GET";
				case HttpMethod.Post: return "POST";
                case HttpMethod.Delete: return "DELETE";
				case HttpMethod.Put: return "PUT";
			}

			throw new Exception("Invalid method");
		}

        /// <summary>
        /// Sends through Execute, so each verb follows its routing, and then deserializes the text
        /// using ResponseFormat.
        /// </summary>
        public RestResponse<T> Execute<T>(string baseUrl, HttpMethod method, string resource, object body = null, NameValueCollection headers = null, ICredentials credentials = null)
        {
            var response = Execute(baseUrl, method, resource, body, headers, credentials);
            return new RestResponse<T>().Deserialize(response,ResponseFormat);
        }
 
    }

    public class RestResponse
    {
        /// <summary>
        /// Holds the HttpWebResponse from the HttpWebRequest path, error replies included.
        /// FromByteArray does not set it.
        /// </summary>
        private HttpWebResponse Response { get; set; }
        public string StringData { get; set; }

        /// <summary>
        /// Used by the WebClient path. The bytes are decoded as UTF-8 and the text is logged to
        /// debug output.
        /// </summary>
        public RestResponse FromByteArray(byte[] data, DataFormat responseFormat)
        {
            StringData = Encoding.UTF8.GetString(data);
            Debug.WriteLine("RESPONSE="+StringData);
            return this;
        }

        public RestResponse Execute(HttpWebRequest request, DataFormat responseFormat)
        {
            try
            {
                var response = Response = (HttpWebResponse)request.GetResponse();
                using (var responseStream = response.GetResponseStream())
                {
                    StringData = responseStream.GetUTF8ResponseString();
                }
            }
            catch (WebException webEx)
            {
                // A protocol error means the server answered with an HTTP error status, and its
                // body is still read so callers see the server's error text. Other WebException
                // statuses, such as timeouts or name-resolution failures, are rethrown unchanged.
                if (webEx.Status != WebExceptionStatus.ProtocolError) throw;

                var response = (HttpWebResponse)webEx.Response;
                using (var responseStream = response.GetResponseStream())
                {
                    Response = response;
                    StringData = responseStream.GetUTF8ResponseString();
                }
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped in a plain Exception carrying its message and
                // whatever text was captured, which may be null. The original exception is not
                // kept as InnerException.
                throw new Exception(ex.Message + " EXTRA : " + StringData);
            }

            return this;
        }

    }

    public class RestResponse<T> : RestResponse
    {
        public T Data { get; set; }

        public RestResponse<T> Deserialize(RestResponse response, DataFormat responseFormat)
        {
            // The raw text is copied first so the error built in the catch can include it.
            StringData = response.StringData;
            try
            {
                switch(responseFormat) {
                    case DataFormat.Json:
                        Data = JsonConvert.DeserializeObject<T>(response.StringData);
                        break;
                    case DataFormat.Xml: 
                        var reader = new XmlSerializer(typeof (T));
                        Data = (T) reader.Deserialize(new StringReader(response.StringData));
                        break;
                    default:
                        // This throw is caught below as well, so an unsupported format also
                        // surfaces with the raw text appended.
                        throw new Exception("Invalid requestFormat");
                }
                
            }
            catch (Exception e)
            {
                throw new Exception(e.Message + " EXTRA ; " + StringData);
            }

            return this;
        }

    }

    public static class StreamExtensions
    {
        /// <summary>
        /// Reads a stream to its end and decodes it as UTF-8, disposing the stream itself.
        /// </summary>
        public static string GetUTF8ResponseString(this Stream webRequestStream)
        {
            // The buffer starts at 1024 bytes and doubles whenever full. For a 3000-byte reply,
            // the buffer grows to 2048 once 1024 bytes are read, then to 4096 at 2048, and the
            // last 952 bytes follow. The next read returns 0, and the buffer is trimmed to 3000
            // before decoding.
            byte[] buf = new byte[1024];
            int totalBytesRead = 0;
            // The using disposes the stream here, and the callers' own using blocks then dispose
            // it a second time.
            using (webRequestStream)
            {
                while (true)
                {
                    int bytesRead = webRequestStream.Read(buf, totalBytesRead, buf.Length - totalBytesRead);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    totalBytesRead += bytesRead;
                    if (totalBytesRead == buf.Length)
                    {
                        Array.Resize<byte>(ref buf, (buf.Length * 2));
                    }
                }
                // Trimming to the bytes actually read keeps the unused tail of the buffer out of
                // the decoded string.
                Array.Resize<byte>(ref buf, totalBytesRead);
            }
            return Encoding.UTF8.GetString(buf);
        }
    }
}
