/*
 * A static layer over the local Database. Reads of Translate, Favorite, MenuItem, Pagina and
 * Analytics go through a per-type list cache, filled from Database on first use. Configuration and
 * sponsor reads query the database every time. Changes to favourites drop the Favorite cache so
 * the next read reloads it. All cache access takes CacheLock, and query results are new lists that
 * hold the same cached item objects.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SybeDex.BL;
using SybeDex.DL;
using Android.Support.V4.Content;
using System.Linq;
using Newtonsoft.Json;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Graphics;
using Square.Picasso;
using Java.IO;
using SybeDex.BL.Contracts;

namespace SybeDex.DAL
{
    public static class DataManager
    {

        /// <summary>
        /// One lock for every cached type.
        /// </summary>
        private static readonly object CacheLock = new object();
        /// <summary>
        /// Reads, writes and removals all take CacheLock.
        /// </summary>
        private static readonly Dictionary<Type, object> CacheData = new Dictionary<Type, object>();
        
        #region Configuration

        /// <summary>
        /// Writes straight to the database; Configuration is not cached, so no cache entry has to
        /// be cleared.
        /// </summary>
        public static int SaveConfiguration(Configuration config) {
            return Database.SaveItem(config);
        }

        public static Configuration GetConfiguration(string key) {
            // Loads every Configuration row, then takes the first one whose Key matches exactly,
            // or null if none does.
            return Database.GetItems<Configuration>().Where(c => c.Key == key).FirstOrDefault();
        }

        #endregion

        #region Translate

        public static Translate GetTranslation(string code)
        {
            // let op lowercase !!
            return (from item in GetCacheData<Translate>() where (!string.IsNullOrEmpty(item.Code) && item.Code.ToLower() == code.ToLower()) select item).FirstOrDefault();
        }

        #endregion

        #region Favourites

        public static List<Favorite> GetFavorites()
        {
            // A new list each call, but the Favorite objects in it are the cached ones.
            return (from item in GetCacheData<Favorite>() select item).ToList();
        }

        public static int SaveFavorite(Favorite favorite)
        {
            // The cache is dropped so the next GetFavorites reads the saved row from the database.
            ClearCacheData<Favorite>();
            return Database.SaveItem(favorite);
        }

        public static bool GetIsFavorite(string teamid1, string teamid2 = "")
        {
            // Matches either id. With the default empty teamid2, a favourite stored with an empty
            // TeamId also counts.
            var fav = (from f in DataManager.GetFavorites() where f.TeamId == teamid1 || f.TeamId == teamid2 select f).FirstOrDefault();
            return (fav != null) ? true : false;
        }

        static int GetFavoriteID(string teamid)
        {
            var fav = (from f in DataManager.GetFavorites() where f.TeamId == teamid select f).FirstOrDefault();
            // Returns -1 when the team is not a favourite; otherwise the row's InternalId.
            return (fav == null) ? -1 : fav.InternalId;
        }

        public static int DeleteFavorite(string teamid)
        {
            int id = DataManager.GetFavoriteID(teamid);
            // Nothing is deleted when the team is not found, and -1 is returned; the cache is
            // cleared either way.
            int result = id >= 0 ? Database.DeleteItem<Favorite>(id) : -1;
            ClearCacheData<Favorite>();
            return result;
        }

        public static bool IsFavorite(string teamid1, string teamid2 = "")
        {
            return DataManager.GetIsFavorite(teamid1, teamid2);
        }

        /// <summary>
        /// Returns the new state: false after removing the favourite, true after adding it.
        /// </summary>
        public static bool FavoriteToggle(string teamid)
        {
            if (DataManager.IsFavorite(teamid))
            {
                DataManager.DeleteFavorite(teamid);
                return false;
            }
            else
            {
                DataManager.SaveFavorite(new Favorite { TeamId = teamid });
                return true;
            }
        }

        public static bool HasFavorites()
        {
            bool result = false;
            if (DataManager.GetFavorites().Count > 0)
            {
                result = true;
            }
            return result;
        }



        #endregion

        /// <summary>
        /// Items come in Volgorde order. For ABOUTCLUB items, {0} in Titel is filled with the
        /// upper-cased club name. The cached objects are changed in place, so later calls find the
        /// title already formatted.
        /// </summary>
        public static List<MenuItem> GetMenuItems()
        {
            var items = (from item in GetCacheData<MenuItem>() orderby item.Volgorde select item).ToList();

            foreach (var item in items) {
                if (item.Type == ScreenType.ABOUTCLUB) {
                    if (AppData.Config != null && !string.IsNullOrEmpty(AppData.Config.Clubnaam)) {
                        item.Titel = string.Format(item.Titel, AppData.Config.Clubnaam.ToStringSave().ToUpper());
                    }
                }
            }

            return items;
        }

        public static MenuItem GetMenuItem(int internalid)
        {
            // Goes through GetMenuItems, so the returned item has its title already formatted.
            return (from item in GetMenuItems() where item.InternalId == internalid select item).FirstOrDefault();
        }

        public static List<Pagina> GetPaginas()
        {
            return (from item in GetCacheData<Pagina>() orderby item.Volgorde select item).ToList();
        }

        public static List<Pagina> GetPaginasMenu(string menuid)
        {
            // Filters the already ordered page list by MenuId.
            return (from item in GetPaginas() where item.MenuId == menuid orderby item.Volgorde select item).ToList();
        }

        public static Pagina GetPagina(int internalid)
        {
            return (from item in GetPaginas() where item.InternalId == internalid select item).FirstOrDefault();
        }

        public static Pagina GetPagina(string title)
        {
            // Matches the name ignoring case; a page with a null Naam, or a null title, throws.
            return (from item in GetPaginas() where item.Naam.ToLower() == title.ToLower() select item).FirstOrDefault();
        }

        #region Sponsors
        public static List<Sponsor> GetSponsors()
        {
            // Read from the database every call, with no memory cache.
            return (from item in Database.GetItems<Sponsor>() select item).ToList();
        }

        public static Sponsor GetSponsor(string banner) {
            return Database.GetItems<Sponsor>().Where(item => item.Banner == banner).FirstOrDefault();
        }


        public static void SaveSponsors(List<Sponsor> items)
        {
            Database.SaveItems<Sponsor>(items);
        }

        public static void ClearSponsors()
        {
            Database.ClearTable<Sponsor>();
        }
        #endregion
        /// <summary>
        /// Removes all favourites and the club's UpdateDevice row; the favourites' memory cache
        /// is cleared with them.
        /// </summary>
        public static void ResetClub()
        {
            Database.ClearTable<Favorite>();
            ClearCacheData<Favorite>();
            // Only the first UpdateDevice row whose Table is "club" is removed.
            var updateDevice = (from item in Database.GetItems<UpdateDevice>() where item.Table == "club" select item).FirstOrDefault();
            if (updateDevice != null)
            {
                Database.DeleteItem<UpdateDevice>(updateDevice.InternalId);
            }
        }

        public static Analytics GetAnalytics(string code)
        {
            // let op lowercase !!
            return (from item in GetCacheData<Analytics>() where (!string.IsNullOrEmpty(item.ScreenAndroid) && item.ScreenAndroid.ToLower() == code.ToLower()) select item).FirstOrDefault();
        }

        public static List<string> GetAllMediaForCache()
        {
            // Always returns an empty list.
            return new List<string>();
        }

        /// <summary>
        /// Skips null or empty keys and adds the rest trimmed.
        /// </summary>
        private static void AddFiles(ref List<string> files, List<string> items)
        {
            foreach (var key in items)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    files.Add(key.Trim());
                }
            }
        }

        #region ClearCacheData
        /// <summary>
        /// Drops the cached lists of every type, so each one reloads on its next read.
        /// </summary>
        public static void ClearMemoryCache()
        {
            lock (CacheLock)
                CacheData.Clear();
        }

        /// <summary>
        /// Public entry point to the private per-type clear.
        /// </summary>
        public static void ClearMemoryCache<T>() where T : class, IBusinessEntity, new()
        {
            ClearCacheData<T>();
        }
        #endregion

        #region GetCacheData
        private static List<T> GetCacheData<T>() where T : class, IBusinessEntity, new()
        {
            var key = typeof(T);

            lock (CacheLock)
            {
                // Reloads when the type has no entry or its entry is null.
                if (!CacheData.ContainsKey(key) || CacheData[key] == null)
                {
                    AddToCacheData<T>(key, (from item in Database.GetItems<T>() select item).ToList());                
                }

                // Returns the cached list object itself, not a copy.
                return CacheData[key] as List<T>;
            }
        }

        private static void ClearCacheData<T>() where T : class, IBusinessEntity, new()
        {
            lock (CacheLock)
                CacheData.Remove(typeof(T));
        }

        /// <summary>
        /// Called from GetCacheData while CacheLock is already held; the lock is re-entrant, so
        /// taking it again here does not block.
        /// </summary>
        private static void AddToCacheData<T>(Type key, List<T> data)
        {

            lock (CacheLock)
            {
                if (CacheData.ContainsKey(key)) CacheData.Remove(key);
                // A null list is stored as an empty list, so a cached entry is never null.
                if (!Object.Equals(data, null))
                {
                    CacheData.Add(key, data);
                }
                else
                {
                    CacheData.Add(key, new List<T>() { });
                }
            }
        }
        #endregion

    }
}
