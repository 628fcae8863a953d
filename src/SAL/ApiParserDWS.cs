using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SybeDex.BL;
using SybeDex.DAL;

namespace SybeDex.SAL
{
    /// <summary>
    /// Reads the club's data from the club web service. Every answer is {"errorcode": "", "data": ...};
    /// a non-empty errorcode or a failed request gives ResultCode.Error, never an exception.
    /// </summary>
    public class ApiParserDWS
    {
        /// <summary>
        /// Base URL of the club's web services, a setting of the app (SYBEDEX_API_URL). ApiParser,
        /// TwitterParser and the banner URL use it too.
        /// </summary>
        public static string BaseUrl = System.Environment.GetEnvironmentVariable("SYBEDEX_API_URL") ?? "http://127.0.0.1:5005/";

        public static ApiParserDWS Default { get; } = new ApiParserDWS();

        public Config Config { get; private set; }

        public string ClubCode { get; private set; }

        public enum ResultCode
        {
            Succes,
            Error
        }

        public class ItemResponse<T>
        {
            public ResultCode ResultCode { get; set; }
            public string Errorcode { get; set; }
        }

        public class ListResponse<T>
        {
            public ResultCode ResultCode { get; set; }
            public List<T> List { get; set; }
        }

        private class DWSResponse<T>
        {
            public string Errorcode { get; set; }
            public T Data { get; set; }
        }

        /// <summary>
        /// Relative paths are taken from BaseUrl; absolute URLs stay as they are.
        /// </summary>
        internal static Uri GetUri(string url)
        {
            return new Uri(new Uri(BaseUrl.TrimEnd('/') + "/"), url);
        }

        /// <summary>
        /// The club code is the first query parameter, so a query that starts with "&amp;" is appended as is.
        /// </summary>
        private DWSResponse<T> Request<T>(string url, string query = "", bool session = false, object body = null)
        {
            try
            {
                if (session && Config != null && !string.IsNullOrEmpty(Config.PHPSESSID))
                    query = "&PHPSESSID=" + Uri.EscapeDataString(Config.PHPSESSID) + query;
                var uri = GetUri(url + "?club=" + Uri.EscapeDataString(ClubCode ?? "") + query);
                var client = new RestClient.RestClient("application/json", "application/json", null);
                var method = body == null ? RestClient.HttpMethod.Get : RestClient.HttpMethod.Post;
                var response = client.Execute<DWSResponse<T>>(uri.GetLeftPart(UriPartial.Authority), method, uri.PathAndQuery.TrimStart('/'), body);
                return response.Data ?? new DWSResponse<T> { Errorcode = "ONBEKEND" };
            }
            catch (Exception ex)
            {
                Debug.WriteLine("ApiParserDWS " + url + " : " + ex.Message);
                return new DWSResponse<T> { Errorcode = "VERBINDING" };
            }
        }

        /// <summary>
        /// Loads the club config for the club code id. On failure Config is null and Errorcode tells why.
        /// </summary>
        public ItemResponse<Config> Init(string id)
        {
            ClubCode = id;
            var response = Request<Config>(id + "/config");
            var succes = string.IsNullOrEmpty(response.Errorcode) && response.Data != null;
            Config = succes ? response.Data : null;
            return new ItemResponse<Config> { ResultCode = succes ? ResultCode.Succes : ResultCode.Error, Errorcode = response.Errorcode };
        }

        /// <summary>
        /// The path is chosen by type: the club's teams, its team competitions, its recent matches, or the
        /// list of clubs.
        /// </summary>
        public ListResponse<T> GetAPIList<T>(bool session)
        {
            if (typeof(T) == typeof(Team))
                return GetAPIList<T>(ClubCode + "/teams", "", session);
            if (typeof(T) == typeof(Competitie))
                return GetAPIList<T>(ClubCode + "/competities", "", session);
            if (typeof(T) == typeof(Match))
                return GetAPIList<T>(ClubCode + "/recentmatches", "", session);
            if (typeof(T) == typeof(DWSClub))
                return GetAPIList<T>("proefabbo", "", session);
            throw new ArgumentException("Geen lijst voor " + typeof(T).Name);
        }

        public ListResponse<T> GetAPIList<T>(string url, string query = "", bool session = false)
        {
            var response = Request<List<T>>(url, query, session);
            if (!string.IsNullOrEmpty(response.Errorcode) || response.Data == null)
                return new ListResponse<T> { ResultCode = ResultCode.Error, List = new List<T>() };
            return new ListResponse<T> { ResultCode = ResultCode.Succes, List = response.Data };
        }

        /// <summary>
        /// Returns null when the record can't be read.
        /// </summary>
        public T GetAPIRecord<T>(string url)
        {
            var response = Request<T>(url);
            return string.IsNullOrEmpty(response.Errorcode) ? response.Data : default(T);
        }

        /// <summary>
        /// URL of the banner's HTML snippet; the service answers an empty page when there is no banner.
        /// </summary>
        public string GetBannerUrl(BannerType banner, DeviceType device)
        {
            return GetUri("banner?club=" + Uri.EscapeDataString(ClubCode ?? "") + "&type=" + banner.ToString().ToLower() + "&device=" + device.ToString().ToLower()).ToString();
        }

        /// <summary>
        /// Uploads a base64 photo or video (type "photos" or "videos") to a match in the background. When the
        /// service has stored it, the app's cache is cleared so the next refresh shows it.
        /// </summary>
        public Task<bool> SendMedia(string matchId, MediaFile file, string type)
        {
            return Task.Run(() =>
            {
                var response = Request<object>(ClubCode + "/wedstrijd/" + matchId + "/" + type, "", false, file);
                if (!string.IsNullOrEmpty(response.Errorcode))
                    return false;
                AppData.ClearCache();
                return true;
            });
        }
    }
}
