using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using SybeDex.BL;
using SybeDex.BL.Contracts;
using SybeDex.BL.Managers;
using SybeDex.DL;

namespace SybeDex.SAL
{
    /// <summary>
    /// Syncs the local tables with the service: GET {BaseUrl}{table} with the lowercase type name (update,
    /// translate, analytics, menuitem, pagina), read with RestSharp so the entities' DeserializeAs names apply.
    /// </summary>
    public class ApiParser
    {
        public static ApiParser Default { get; } = new ApiParser();

        /// <summary>
        /// Update (fetched with the club code) is always fetched: it holds the server's EditDate per table.
        /// Any other table is fetched only when UpdateManager.GetUpdateYesNo finds the server's copy newer.
        /// A fetched table replaces the local one and true is returned. A failed request throws, so the
        /// update as a whole fails.
        /// </summary>
        public async Task<bool> UpdateTable<T>(string code = "") where T : class, IBusinessEntity, new()
        {
            if (typeof(T) != typeof(Update) && !UpdateManager.GetUpdateYesNo<T>())
                return false;

            var request = new RestRequest(typeof(T).Name.ToLower(), Method.GET);
            if (!string.IsNullOrEmpty(code))
                request.AddQueryParameter("club", code);
            var response = await new RestSharp.RestClient(ApiParserDWS.GetUri("")).ExecuteAsync<List<T>>(request);
            if (response.StatusCode != HttpStatusCode.OK || response.Data == null)
                throw new Exception("UpdateTable " + typeof(T).Name + " : " + response.StatusCode + " " + response.ErrorMessage);

            Database.ClearTable<T>();
            Database.SaveItems<T>(response.Data);
            return true;
        }
    }
}
