using System;
using System.Collections.Generic;

namespace Freed.CacheProvider
{
    #region Enum CacheItemPriority

    /// <summary>
    /// Only Normal items are removed by PurgeNormalPriorities; High items survive it.
    /// </summary>
    internal enum CacheItemPriority
    {
        Normal = 0,
        High = 1
    }

    #endregion

    /// <summary>
    /// A class to hold and expire cached objects
    /// </summary>
    internal interface ICacheProvider
    {
        #region Events

        /// <summary>
        /// Occurs when a cached item is removed from the cache manually
        /// </summary>
        event EventHandler KeyRemoved;

        #endregion

        /// <summary>
        /// Adds an item to the cache
        /// </summary>
        /// <param name="key">The unique key identifier</param>
        /// <param name="value">The item to cache</param>
        /// <param name="slidingExpiry">The sliding expiration of this item</param>
        /// <param name="priority">Item's priority</param>
        void Add<TKey, TValue>(TKey key, TValue value, TimeSpan slidingExpiry, CacheItemPriority priority = CacheItemPriority.Normal) where TValue : class;

        /// <summary>
        /// Adds an item to the cache
        /// </summary>
        /// <param name="key">The unique key identifier</param>
        /// <param name="value">The item to cache</param>
        /// <param name="absoluteExpiry">The absolute expiration of this item</param>
        /// <param name="priority">Item's priority</param>
        void Add<TKey, TValue>(TKey key, TValue value, DateTime absoluteExpiry, CacheItemPriority priority = CacheItemPriority.Normal) where TValue : class;

        /// <summary>
        /// Gets a cached item from the cache
        /// </summary>
        /// <typeparam name="TKey">The unique key used to uniquely identify this item</typeparam>
        /// <typeparam name="TValue">The type of item to retrieve</typeparam>
        /// <returns>either returns a cached item or default</returns>
        TValue Get<TKey, TValue>(TKey key) where TValue : class;

        /// <summary>
        /// Removes an item from the cache
        /// </summary>
        /// <typeparam name="TKey">The unique key used to uniquely identify this item</typeparam>
		void Remove<TKey>(TKey key);

        /// <summary>
        /// Clears all items from the cache
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the keys of objects in the cache
        /// </summary>
        IEnumerable<TKey> Keys<TKey>();

        /// <summary>
        /// Gets the keys of objects in the cache
        /// </summary>
        IEnumerable<object> Keys();

        /// <summary>
        /// Gets the total number of items in the cache
        /// </summary>
        int TotalItems();

        /// <summary>
        /// Purges all non-high priority items from the cache
        /// </summary>
        /// <returns>the number of items that have been purged</returns>
        int PurgeNormalPriorities();
    }
}
