/*
 * One record, both deserialized from the API and stored in SQLite, that maps a screen to
 * per-platform names. DeserializeAs ties each property to its API field, and
 * DataManager.GetAnalytics finds a record by ScreenAndroid, ignoring case.
 */
using SybeDex.BL.Contracts;
using RestSharp.Deserializers;
using SQLite;

namespace SybeDex.BL
{
    public class Analytics : BusinessEntityBase
    {
        #region Properties (4)

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [Indexed]
        public string Id { get; set; }

        [DeserializeAs(Name = "Screen_ios")]
        public string ScreeniOS { get; set; }

        [DeserializeAs(Name = "Screen_android")]
        public string ScreenAndroid { get; set; }

        [DeserializeAs(Name = "Screen_GA")]
        public string ScreenGA { get; set; }
        #endregion Properties
    }
}
