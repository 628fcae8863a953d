/*
 * Translation entry whose Code, read from the Begrip field when deserialized, maps to Tekst; rows
 * are indexed by Id.
 */
using SQLite;
using SybeDex.BL.Contracts;
using RestSharp.Deserializers;

namespace SybeDex.BL
{
    public class Translate : BusinessEntityBase
    {
        [Indexed]
        public string Id { get; set; }
        [DeserializeAs(Name = "Begrip")]
        public string Code { get; set; }
        public string Tekst { get; set; }
    }
}
