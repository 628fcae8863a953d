/*
 * Runs the data refresh from the API and tracks how fresh each table is. Update and
 * UpdateBackground both lead to UpdateApiAll. It fetches the Update table first and only then the
 * other tables, vacuums the database, and clears DataManager's memory cache when anything changed.
 * Listeners get UpdateStarted before the work and UpdateFinished after it, even on failure, and
 * IsUpdating is true in between. GetUpdateYesNo compares the stored Update and UpdateDevice dates
 * by lowercased type name to decide whether a table needs refreshing, and records the newer date
 * as it does so.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SybeDex.BL.Contracts;
using SybeDex.DAL;
using SybeDex.DL;
using SybeDex.SAL;

namespace SybeDex.BL.Managers
{
    public static class UpdateManager
    {
        /// <summary>
        /// Starting both events with an empty delegate lets them be raised without a null check,
        /// even when nothing has subscribed.
        /// </summary>
        public static event EventHandler UpdateStarted = delegate { };
        public static event EventHandler UpdateFinished = delegate { };

        public static bool IsUpdating { get; set; }

        #region HasDataAlready

        /// <summary>
        /// Becomes true as soon as any Configuration row exists, whatever that row contains.
        /// </summary>
        public static bool HasDataAlready => Database.CountTable<Configuration>() > 0;

        #endregion HasDataAlready

        #region public methods / functions

        public static void UpdateBackground(string code)
        {
            Debug.WriteLine("UPDATE BACKGROUND CHECK");
            // The thread only starts the async Update and drops its task, so callers learn the
            // outcome through UpdateFinished.
            ThreadStart job = delegate { Update(code); };
            new Thread(job).Start();
        }

        public static async Task<bool> Update(string code, bool reset = false)
        {
            return await UpdateApiAll(code, GetLastUpdateDate(), reset);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Formats 1 January 2000 with the invariant culture and parses it back, so the shown code
        /// always yields that date at midnight.
        /// </summary>
        private static DateTime GetLastUpdateDate()
        {
            var updateDateString = string.Empty;

            if (string.IsNullOrEmpty(updateDateString))
                updateDateString = GetDefaultLastUpdateDate();

            var updateDateTime = DateTime.MinValue;

            if (!string.IsNullOrEmpty(updateDateString))
            {
                var provider = CultureInfo.InvariantCulture;
                DateTime.TryParse(updateDateString, provider, DateTimeStyles.None, out updateDateTime);
            }

            return updateDateTime;
        }

        private static async Task<bool> UpdateApiAll(string code, DateTime lastupdate, bool reset = false)
        {
            Debug.WriteLine("[UpdateManager]-[Update] : Updating Data via API");
            IsUpdating = true;
            var dataChanged = false;

            UpdateStarted(null, EventArgs.Empty);
            var ea = new UpdateFinishedEventArgs(false, false);

            try
            {
                // The other tables are fetched only when this call with the code returns true.
                // Using |= rather than || means each of them still runs after an earlier one has
                // reported a change.
                if (await ApiParser.Default.UpdateTable<BL.Update>(code))
                {
                    dataChanged |= await ApiParser.Default.UpdateTable<BL.Translate>();
                    dataChanged |= await ApiParser.Default.UpdateTable<BL.Analytics>();
                    dataChanged |= await ApiParser.Default.UpdateTable<BL.MenuItem>();
                    dataChanged |= await ApiParser.Default.UpdateTable<BL.Pagina>();
                }

                Database.Vacuum();

                ea.Success = true;
                ea.DataChanged = dataChanged;

                if (dataChanged)
                {
                    Debug.WriteLine("DATA CHANGED");
                    DataManager.ClearMemoryCache();
                }
                else
                {
                    Debug.WriteLine("DATA DID NOT CHANGED");
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("[UpdateManager]-[Update] : [ERROR] -> " + e.Message);
                ea.DataChanged = false;
                ea.Success = false;
            }

            UpdateFinished(null, ea);
            IsUpdating = false;
            // Returns DataChanged rather than Success, so false covers both a failed update and
            // one that found nothing new.
            return ea.DataChanged;
        }

        private static string GetDefaultLastUpdateDate()
        {
            var provider = CultureInfo.InvariantCulture;
            return new DateTime(2000, 01, 01).ToString(provider);
        }

        #endregion

        public static Update GetUpdate(string table)
        {
            // Compares against the lowercased name, so only rows whose Table was stored in
            // lowercase can match, and the first match wins.
            return Database.GetItems<Update>().Where(i => i.Table == table.ToLower()).FirstOrDefault();
        }
        public static UpdateDevice GetUpdateDevice(string table)
        {
            return Database.GetItems<UpdateDevice>().Where(i => i.Table == table.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// For example, an Update dated 2 March and a device row dated 1 March move the device to 2
        /// March, save it and return true. The next call finds the two equal and returns false.
        /// With no Update row, true comes back on every call.
        /// </summary>
        public static bool GetUpdateYesNo<T>() where T : IBusinessEntity, new()
        {
            string table = typeof(T).Name.ToLower();
            Update update = GetUpdate(table);
            UpdateDevice updateDevice = GetUpdateDevice(table);
            if (updateDevice == null)
                updateDevice = new UpdateDevice() { Table = table, EditDate = DateTime.MinValue };
            if (update != null)
            {
                // Update is newer
                if (updateDevice.EditDate >= update.EditDate)
                    return false;
                else
                    updateDevice.EditDate = update.EditDate;
            }
            Database.SaveItem(updateDevice);
            return true;
        }
    }


    public class UpdateFinishedEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public bool DataChanged { get; set; }

        /// <summary>
        /// Set to local time at construction, which in UpdateApiAll is just after UpdateStarted is
        /// raised.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        public UpdateFinishedEventArgs(bool success, bool changed)
        {
            Success = success;
            StartDateTime = DateTime.Now;
            DataChanged = changed;
        }
    }
}
