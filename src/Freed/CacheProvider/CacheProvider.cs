/*
 * Keeps values in memory under any key, each with an expiry time and a priority, behind one lock
 * shared by every method. The two Add overloads give an item either a sliding span, which Get
 * pushes forward on each successful read, or a fixed moment. Get drops an item whose time has
 * passed. PurgeNormalPriorities removes only Normal-priority items. Only Remove raises KeyRemoved,
 * and only when the key was present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Freed.CacheProvider
{
    /// <summary>
    /// In-memory cache. Add replaces an item with the same key; an expired item is removed when it
    /// is read, so Get then returns default.
    /// </summary>
    internal class CacheProvider : ICacheProvider
    {
        private class CacheItem
        {
            public object Value;
            public DateTime Expiry;
            /// <summary>
            /// This stays zero for items added with an absolute expiry, and that is how Get tells
            /// the two kinds apart.
            /// </summary>
            public TimeSpan SlidingExpiry;
            public CacheItemPriority Priority;
        }

        private readonly Dictionary<object, CacheItem> items = new Dictionary<object, CacheItem>();
        private readonly object locker = new object();

        public event EventHandler KeyRemoved;

        public void Add<TKey, TValue>(TKey key, TValue value, TimeSpan slidingExpiry, CacheItemPriority priority = CacheItemPriority.Normal) where TValue : class
        {
            lock (locker)
            {
                // Example: a 10-minute sliding item added at time t expires at t+10; a read at t+5
                // moves its expiry to t+15.
                items[key] = new CacheItem { Value = value, Expiry = DateTime.Now.Add(slidingExpiry), SlidingExpiry = slidingExpiry, Priority = priority };
            }
        }

        public void Add<TKey, TValue>(TKey key, TValue value, DateTime absoluteExpiry, CacheItemPriority priority = CacheItemPriority.Normal) where TValue : class
        {
            lock (locker)
            {
                items[key] = new CacheItem { Value = value, Expiry = absoluteExpiry, Priority = priority };
            }
        }

        public TValue Get<TKey, TValue>(TKey key) where TValue : class
        {
            lock (locker)
            {
                CacheItem item;
                if (!items.TryGetValue(key, out item))
                    return default(TValue);
                // An item whose expiry equals the current time already counts as expired, and it
                // is dropped here without raising KeyRemoved.
                if (item.Expiry <= DateTime.Now)
                {
                    items.Remove(key);
                    return default(TValue);
                }
                // A sliding item lives on for its span after every read.
                if (item.SlidingExpiry > TimeSpan.Zero)
                    item.Expiry = DateTime.Now.Add(item.SlidingExpiry);
                // Because "as" is used, a stored value of another reference type gives null
                // instead of throwing.
                return item.Value as TValue;
            }
        }

        public void Remove<TKey>(TKey key)
        {
            bool removed;
            lock (locker)
            {
                removed = items.Remove(key);
            }
            // The event is raised after the lock is released, so handlers run without holding it.
            if (removed && KeyRemoved != null)
                KeyRemoved(this, EventArgs.Empty);
        }

        public void Clear()
        {
            lock (locker)
            {
                items.Clear();
            }
        }

        public IEnumerable<TKey> Keys<TKey>()
        {
            lock (locker)
            {
                // The keys are copied inside the lock so the caller can enumerate them after
                // release; keys of other types are skipped.
                return items.Keys.OfType<TKey>().ToList();
            }
        }

        public IEnumerable<object> Keys()
        {
            lock (locker)
            {
                return items.Keys.ToList();
            }
        }

        public int TotalItems()
        {
            lock (locker)
            {
                return items.Count;
            }
        }

        public int PurgeNormalPriorities()
        {
            lock (locker)
            {
                var keys = items.Where(i => i.Value.Priority == CacheItemPriority.Normal).Select(i => i.Key).ToList();
                foreach (var key in keys)
                    items.Remove(key);
                // The return value is the number of items removed. Items of any other priority
                // stay, and KeyRemoved is not raised for these removals.
                return keys.Count;
            }
        }
    }
}
