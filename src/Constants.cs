namespace SybeDex
{
    public static class Constants
    {
        /// <summary>
        /// The SQLite file in the Personal folder; the seed database is embedded as Files/&lt;DatabaseName&gt;.gzip.
        /// </summary>
        public const string DatabaseName = "sybedex.db3";
    }
}
