/*
 * Update rows hold each table's edit date as fetched from the API, and UpdateDevice rows hold the
 * date this device last recorded.
 */
using System;

namespace SybeDex.BL
{
    public class Update : BL.Contracts.BusinessEntityBase
    {
        [SQLite.Indexed]
        public string Table { get; set; }
        public DateTime EditDate { get; set; }
    }

    public class UpdateDevice : BL.Contracts.BusinessEntityBase
    {
        [SQLite.Indexed]
        public string Table { get; set; }
        public DateTime EditDate { get; set; }
    }
}
