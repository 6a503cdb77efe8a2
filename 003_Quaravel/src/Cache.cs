/*
 * Stores values by key, each with its own expiry time, and evicts expired entries lazily at
 * lookup. Has, TryGet and Get all treat an expired entry as missing and delete it, while Update
 * adds or replaces an entry with a fresh expiry. Enumeration yields every stored value, including
 * expired entries no lookup has removed yet.
 */
using System;
using System.Collections.Generic;

namespace Quaravel
{
    internal class Cache<TValue, TKey> : IEnumerable<TValue>
    {
        private class CacheEntry
        {
            public TValue Value;
            public DateTime ExpiresAt;

            /// <summary>
            /// Uses local time and counts an entry as expired from the exact instant ExpiresAt is
            /// reached, so a zero-second expiry already misses on the next lookup.
            /// </summary>
            public bool HasExpired { get { return DateTime.Now >= ExpiresAt; } }
        }

        private Dictionary<TKey, CacheEntry> _cacheEntries = new Dictionary<TKey, CacheEntry>();

        public bool Has(TKey key)
        {
            CacheEntry cacheEntry;
            if (_cacheEntries.TryGetValue(key, out cacheEntry))
            {
                // The expired entry is deleted on the spot, so even Has can change the cache's
                // contents.
                if (cacheEntry.HasExpired)
                {
                    _cacheEntries.Remove(key);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Missing and expired keys both give default(TValue), which is null for reference types;
        /// callers test for that as their miss check.
        /// </summary>
        public TValue Get(TKey key)
        {
            TValue value;
            if (!TryGet(key, out value))
            {
                value = default(TValue);
            }

            return value;
        }

        public bool TryGet(TKey key, out TValue outValue)
        {
            CacheEntry cacheEntry;
            if (_cacheEntries.TryGetValue(key, out cacheEntry))
            {
                if (cacheEntry.HasExpired)
                {
                    _cacheEntries.Remove(key);
                }
                else
                {
                    outValue = cacheEntry.Value;
                    return true;
                }
            }

            outValue = default(TValue);
            return false;
        }

        public void Remove(TKey key)
        {
            _cacheEntries.Remove(key);
        }

        public void Clear()
        {
            _cacheEntries.Clear();
        }

        public void Update(TKey key, TValue value)
        {
            // With no explicit expiry an entry lives for 365 days, in effect until it is removed
            // or the cache is cleared.
            this.Update(key, value, DateTime.Now + TimeSpan.FromDays(365));
        }

        public void Update(TKey key, TValue value, int expiresInSeconds)
        {
            // Example: written at time t with 30 seconds, the entry expires at t+30s, and a lookup
            // at exactly t+30s already misses.
            this.Update(key, value, DateTime.Now + TimeSpan.FromSeconds(expiresInSeconds));
        }

        public void Update(TKey key, TValue value, DateTime expiresAt)
        {
            // Assigning through the indexer replaces an existing entry and resets its expiry
            // rather than throwing on a duplicate key.
            _cacheEntries[key] = new CacheEntry {
                Value = value,
                ExpiresAt = expiresAt
            };
        }

        /// <summary>
        /// HasExpired is not checked here, so expired values are yielded until a lookup removes
        /// them.
        /// </summary>
        public IEnumerator<TValue> GetEnumerator()
        {
            foreach (var cacheEntry in _cacheEntries.Values)
            {
                yield return cacheEntry.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (var cacheEntry in _cacheEntries.Values)
            {
                yield return cacheEntry.Value;
            }
        }
    }

    // This simplification is here instead of making callers fill in "string" as the second type param for Cache
    internal class Cache<TValue> : Cache<TValue,string> {
    }
}
