/*
 * A key/value row stored in SQLite with an indexed Key, which DataManager looks rows up by.
 */
using SybeDex.BL.Contracts;
using SQLite;

namespace SybeDex.BL
{
    public class Configuration : BusinessEntityBase
    {
        [Indexed]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
