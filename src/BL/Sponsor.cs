/*
 * Sponsor record deriving from BusinessEntityBase: name, Url, Banner and raw Image bytes, no
 * logic.
 */
using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
    public class Sponsor : BusinessEntityBase
    {
        public string Naam { get; set; }
        public string Url { get; set; }
        public string Banner { get; set; }
        public byte[] Image { get; set; }
    }
}
