/*
 * Gives every stored entity an auto-incremented SQLite key that XML serialization skips.
 */
using System.Xml.Serialization;
using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL.Contracts
{
    public abstract class BusinessEntityBase : IBusinessEntity
    {
        [PrimaryKey, AutoIncrement, XmlIgnore]
        public int InternalId { get; set; }
    }
}
