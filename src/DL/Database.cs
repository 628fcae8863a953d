/*
 * Wraps one shared SQLite connection, held in the static field Me, and exposes static,
 * lock-guarded helpers that read, save, delete and count rows of business-entity tables. The
 * static constructor runs before the first use of any static member. It resolves the file path,
 * restores a bundled compressed copy if no file exists, opens the connection and creates the
 * entity tables. Each static data helper then goes through Me while holding locker, so calls from
 * different threads run one after another. SaveItems re-enters the same lock through SaveItem,
 * which a Monitor lock permits on the same thread.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;
using SybeDex.BL;
using SybeDex.BL.Contracts;
using System.Diagnostics;

namespace SybeDex.DL
{

    public class Database : SQLiteConnection
    {
        //A static instance.
        protected static Database Me;

        /// <summary>
        /// File path captured at startup. DeleteDatabase uses this stored value, while ZipDatabase
        /// recomputes DatabaseFilePath.
        /// </summary>
        protected static string DbLocation;
        /// <summary>
        /// Serializes access to Me in the static helpers. The instance method TableExists runs
        /// without it.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Create a new DB.
        /// </summary>
        /// <param name="path">Path to the Database</param>
        protected Database(string path) :
            base(
                path)
        {
        }

        /// <summary>
        /// A static constructor. This is only invoked the first time the class is referenced.
        /// </summary>
        static Database()
        {
            lock (Database.locker)
            {
                if (Me == null)
                {
                    DbLocation = DatabaseFilePath;
                    // The copy only happens when the file is absent, so an existing database file
                    // is not overwritten by the bundled one.
                    if (!File.Exists(DbLocation))
                    {
                        Debug.WriteLine("COPY database no file present");
                        CopyInitialDatabaseFromAssets(DbLocation);
                    }
                    Me = new Database(DbLocation);
                    // Tables are created after the connection opens, so a bundled file that lacks
                    // any of the nine entity tables gets them here.
                    Me.InitializeDatabase();
                }
            }
        }

        protected void InitializeDatabase() {
            CreateTable<Configuration>();
            CreateTable<Update>();
            CreateTable<UpdateDevice>();
            CreateTable<Favorite>();
            CreateTable<Sponsor>();
            CreateTable<Translate>();
            CreateTable<Analytics>();
            CreateTable<MenuItem>();
            CreateTable<Pagina>();
        }

        public static void DeleteDatabase()
        {
            if (File.Exists(DbLocation))
            {
                File.Delete(DbLocation);
            }
        }

        public static void ZipDatabase()
        { 
            // Writes a gzip copy beside the database, named after the file plus an underscore, the
            // current local date in yyyyMMdd form and .gzip. A second call on the same day targets
            // the same name.
            Utils.Zip(DatabaseFilePath, DatabaseFilePath + "_" + DateTime.Now.ToString("yyyyMMdd") + ".gzip");
        }

        private static void CopyInitialDatabaseFromAssets(string targetFile)
        {
            try
            {
                // Restores the bundled database from the compressed resource named
                // Constants.DatabaseName plus .gzip. Any exception is caught and discarded, so
                // startup goes on to open whatever exists at targetFile.
                Utils.UnzipEmbeddedFileResource("Files", Constants.DatabaseName + ".gzip", targetFile);
            }
            catch
            {
            }
        }

        public static string DatabaseFilePath
        {
            get
            {
                // Resolved from the Personal special folder each time it is read, so the result
                // follows the platform's mapping of that folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Constants.DatabaseName);
            }
        }

        
        public static System.Collections.Generic.IEnumerable<T> GetItems<T>() where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                // ToList materialises the rows inside the lock, so the caller enumerates a
                // finished list rather than a live query.
                return Me.Table<T>().Select(i => i).ToList();
            }
        }
        

        public static T GetItem<T>(int id) where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                // Matches on InternalId and yields null when no row matches.
                return Me.Table<T>().Where(i => i.InternalId == id).FirstOrDefault();
            }
        }

        public static T GetItemId<T>(int id) where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                // Checks for a row whose Id column equals id before calling Get, so a missing row
                // returns default(T), which is null for these class types.
                if (CheckTable<T>(id) > 0)
                    return Me.Get<T>(id);
                else
                    return default(T);
            }
        }

        public static int SaveItem<T>(T item) where T : class, IBusinessEntity
        {
            lock (locker)
            {
                // A non-zero InternalId marks an existing row, which is updated and its id
                // returned. Zero means a new item, and the result is then Insert's return value
                // rather than the item's id.
                if (item.InternalId != 0)
                {
                    Me.Update(item);
                    return item.InternalId;
                }
                else
                    return Me.Insert(item);
            }
        }

        public static int UpdateItem<T>(T item) where T : class, IBusinessEntity
        {
            lock (locker)
            {
                if (item.InternalId != 0)
                {
                    Me.Update(item);
                    return item.InternalId;
                }
                else
                    return Me.Insert(item);
            }
        }

        public static void SaveItems<T>(System.Collections.Generic.IEnumerable<T> items) where T : class, IBusinessEntity
        {
            lock (locker)
            {
                // One transaction wraps the loop, so all items are committed together. If SaveItem
                // throws, Commit is not reached.
                Me.BeginTransaction();
                foreach (var item in items)
                {
                    SaveItem(item);
                }
                Me.Commit();
           }
        }

        public static int DeleteItem<T>(int id) where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                return Me.Delete<T>(id);
            }
        }

        public static void ClearTable<T>() where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                // The table name comes from the class name rather than the mapping, so this relies
                // on entity tables being named after their types.
                Me.Execute(string.Format("delete from \"{0}\"", typeof(T).Name));
                // Removing the sqlite_sequence entry restarts AUTOINCREMENT numbering for the
                // cleared table. For a table without such an entry the delete matches nothing.
                Me.Execute("delete from sqlite_sequence where name = ?", typeof(T).Name);
            }
        }

        public static int CountTable<T>() where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                var sql = string.Format("select count (*) from \"{0}\"", typeof(T).Name);
                return Me.CreateCommand(sql).ExecuteScalar<int>();
            }
        }

        public static DateTime EditdateTable<T>() where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                try { 
                // An empty table, or any failure such as a table with no systeemdatum column,
                // yields DateTime.MinValue.
                if (CountTable<T>() > 0)
                {

                    var sql = string.Format("select max (systeemdatum) from \"{0}\"", typeof(T).Name);
                    return Me.CreateCommand(sql).ExecuteScalar<DateTime>();
                }
                    else
                        return DateTime.MinValue;
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }

        public static int CheckTable<T>(int id) where T : class, IBusinessEntity, new()
        {
            lock (locker)
            {
                // Returns how many rows have this Id. GetItemId treats any value above zero as
                // present.
                var sql = string.Format("select count (*) from \"{0}\" where Id = ?", typeof(T).Name);
                return Me.CreateCommand(sql, id).ExecuteScalar<int>();
            }
        }

        public bool TableExists<T>()
        {
            // Uses the mapped table name, unlike the static helpers that use typeof(T).Name, and
            // runs without taking locker.
            var mapping = GetMapping(typeof(T));
            var count = CreateCommand("SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = ?", mapping.TableName).ExecuteScalar<int>();
            return count > 0;
        }
        public static void Vacuum()
        {
            lock (locker)
            {
                // VACUUM rebuilds the database file to reclaim free pages. It runs under locker so
                // no other helper uses Me meanwhile.
                Me.Execute("vacuum"); 
            }
        }
    }
}
