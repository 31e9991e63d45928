using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Class that administrates the Cache, remembering the last X recent items
    /// </summary>
    /// <typeparam name="TKey">Type of the items key</typeparam>
    /// <typeparam name="TValue">Type of the item value</typeparam>
    public class CacheManager<TKey, TValue>:ICacheManager<TKey, TValue>
    {
        /// <summary>
        /// The active cache; it keeps its items while the cache is disabled only until
        /// DisableCaching clears it.
        /// </summary>
        private ActualCacheManager<TKey, TValue> _objActualManager;
        private DisabledCacheManager<TKey, TValue> _objDisabledManager;
        
        /// <summary>
        /// Every public operation except Clear goes through this field, so switching it turns
        /// caching on or off without null checks at call sites.
        /// </summary>
        private ICacheManager<TKey, TValue> _objCurrentManager;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iMaxLength">Max number of items in the cache</param>
        public CacheManager(int iMaxLength)
        {
            _objActualManager = new ActualCacheManager<TKey, TValue>(iMaxLength);
            _objDisabledManager = new DisabledCacheManager<TKey, TValue>();
            _objCurrentManager = _objActualManager;
        }
        /// <summary>
        /// Enables the cache
        /// </summary>
        public void EnableCaching()
        {
            // Re-enabling starts from an empty cache, because DisableCaching cleared the active
            // one.
            _objCurrentManager = _objActualManager;
        }
        /// <summary>
        /// Check if cache is disabled
        /// </summary>
        /// <returns>true if it's disabled</returns>
        public bool IsDisabled()
        {
            // Reference comparison: true only while the disabled instance is the current one.
            return _objCurrentManager == _objDisabledManager;
        }
        /// <summary>
        /// Disables the cache
        /// </summary>
        public void DisableCaching()
        {
            // Clears first so that re-enabling never serves items stored before the cache was
            // disabled.
            _objActualManager.Clear();
            _objCurrentManager = _objDisabledManager;
        }
        /// <summary>
        /// Clear all the cache
        /// </summary>
        public void Clear()
        {
            // Always clears the active cache, even while caching is disabled.
            _objActualManager.Clear();
        }
        /// <summary>
        /// Checks if the cache contains a particular item by key
        /// </summary>
        /// <param name="objKey">Item's key</param>
        /// <returns>true if it exists</returns>
        public bool Contains(TKey objKey)
        {
            return _objCurrentManager.Contains(objKey);
        }
        /// <summary>
        /// Retrieves the item value by its key
        /// </summary>
        /// <param name="objKey">Item's key</param>
        /// <returns>Item, default(value) if not found</returns>
        public TValue GetItem(TKey objKey)
        {
            return _objCurrentManager.GetItem(objKey);
        }
        /// <summary>
        /// Lists all the cache items' keys
        /// </summary>
        /// <returns>An IEnumerable with all the keys</returns>
        public IList<TKey> GetKeys()
        {
            return _objCurrentManager.GetKeys();
        }
        /// <summary>
        /// Removes an item given its key
        /// </summary>
        /// <param name="objKey">Item's key</param>
        public void Remove(TKey objKey)
        {
            _objCurrentManager.Remove(objKey);
        }
        /// <summary>
        /// Adds or updates a new item in the cache
        /// </summary>
        /// <param name="objKey">Item's key</param>
        /// <param name="objValue">Item</param>
        public void Update(TKey objKey, TValue objValue)
        {
            _objCurrentManager.Update(objKey, objValue);
        }
        /// <summary>
        /// Every member is a no-op or returns an empty or default result, so callers need not check
        /// whether caching is on.
        /// </summary>
        private class DisabledCacheManager<T2, T3>:ICacheManager<T2, T3>
        {
            /// <summary>
            /// Clear all the cache
            /// </summary>
            public void Clear()
            {
            }
            /// <summary>
            /// Checks if the cache contains a particular item by key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <returns>true if it exists</returns>
            public bool Contains(T2 objKey)
            {
                return false;
            }
            /// <summary>
            /// Retrieves the item value by its key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <returns>Item, default(value) if not found</returns>
            public T3 GetItem(T2 objKey)
            {
                return default(T3);
            }
            /// <summary>
            /// Lists all the cache items' keys
            /// </summary>
            /// <returns>An IEnumerable with all the keys</returns>
            public IList<T2> GetKeys()
            {
                return new List<T2>();
            }
            /// <summary>
            /// Removes an item given its key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            public void Remove(T2 objKey)
            {
            }
            /// <summary>
            /// Adds or updates a new item in the cache
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <param name="objValue">Item</param>
            public void Update(T2 objKey, T3 objValue)
            {
            }
        }
        /// <summary>
        /// Holds up to the capacity given to the constructor and evicts the least recently used
        /// item. Two structures must stay in step: the map from key to item with its timestamp, and
        /// the list of keys sorted by timestamp, whose first entry is the oldest.
        /// </summary>
        private class ActualCacheManager<T2, T3>:ICacheManager<T2, T3>
        {
            private Dictionary<T2, CacheItem<DateTime, T3>> _mapCacheItems;
            private SortedList<DateTime, T2> _lstCurrentItems;
            private readonly object _objLocker = new object();
            private readonly object _objSortedLocker = new object();

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="iMaxLength">Max number of items to be cached</param>
            public ActualCacheManager(int iMaxLength)
            {
                // The capacity is also the eviction limit. An iMaxLength of 0 or less breaks
                // Update (see the capacity check below), and a negative value throws here.
                _mapCacheItems = new Dictionary<T2, CacheItem<DateTime, T3>>(iMaxLength);
                _lstCurrentItems = new SortedList<DateTime, T2>(iMaxLength);
            }
            #region ICacheManager Members
            /// <summary>
            /// Adds or updates a new item in the cache
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <param name="objValue">Item</param>
            public void Update(T2 objKey, T3 objValue)
            {
                lock (_objLocker)
                {
                    if (!_mapCacheItems.ContainsKey(objKey))
                    {
                        // The SortedList capacity set in the constructor is the cache size.
                        // Example: with iMaxLength 3 and 3 items, adding a 4th evicts the oldest
                        // one first. With capacity 0, RemoveLastItem would index an empty list and
                        // throw.
                        if (_lstCurrentItems.Capacity == _lstCurrentItems.Count)
                        {
                            // Remove the last element, as it's about to be full
                            RemoveLastItem();
                        }

                        DateTime objCachedAt = DateTime.Now;
                        // Fix potential problem whne duplicated times occur (because it needs an unique timestamp)
                        lock (_objSortedLocker)
                        {
                            // SortedList keys must be unique, and two adds can get the same
                            // DateTime.Now. Each collision bumps the stamp by 1 ms: if
                            // 10:00:00.000 is taken, the item is stored at 10:00:00.001.
                            while (_lstCurrentItems.ContainsKey(objCachedAt))
                            {
                                objCachedAt = objCachedAt.AddMilliseconds(1);
                            }

                            // The sorted list is written before the map, so if Add throws, the map
                            // holds no entry without a timestamp.
                            _lstCurrentItems.Add(objCachedAt, objKey);
                        }
                        _mapCacheItems.Add(objKey, new CacheItem<DateTime, T3>(objCachedAt, objValue));
                    }
                    else
                    {
                        // Updating an existing key replaces its value and counts as a use, so the
                        // key moves to the newest position.
                        CacheItem<DateTime, T3> objPair = _mapCacheItems[objKey];
                        objPair.Value = objValue;
                        DoUpdatePairHistory(objKey, objPair);
                    }
                }
            }
            /// <summary>
            /// Removes the last item (the oldest) in the history
            /// </summary>
            private void RemoveLastItem()
            {
                // Index 0 holds the smallest timestamp, which is the least recently used key.
                T2 objKeyToRemove = _lstCurrentItems.Values[0];
                _lstCurrentItems.RemoveAt(0);
                _mapCacheItems.Remove(objKeyToRemove);
            }
            /// <summary>
            /// Checks if the cache contains a particular item by key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <returns>true if it exists</returns>
            public bool Contains(T2 objKey)
            {
                lock (_objLocker)
                {
                    return _mapCacheItems.ContainsKey(objKey);
                }
            }
            /// <summary>
            /// Retrieves the item value by its key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            /// <returns>Item, default(value) if not found</returns>
            public T3 GetItem(T2 objKey)
            {
                // A miss returns default(T3), so a stored default value cannot be told apart from
                // a missing key. Use Contains to tell them apart.
                lock (_objLocker)
                {
                    if (!_mapCacheItems.ContainsKey(objKey))
                    {
                        return default(T3);
                    }
                    else
                    {
                        CacheItem<DateTime, T3> objPair = _mapCacheItems[objKey];
                        // Reading an item counts as a use, so GetItem moves the key to the newest
                        // position just as Update does.
                        DoUpdatePairHistory(objKey, objPair);
                        return objPair.Value;
                    }
                }
            }
            /// <summary>
            /// Updates the time of an existing cache item, to make it non-old
            /// </summary>
            /// <param name="objKey">Update the time of this item</param>
            /// <param name="objPair">Item pair</param>
            private void DoUpdatePairHistory(T2 objKey, CacheItem<DateTime, T3> objPair)
            {
                // The CacheItem is shared with the map, so setting its Key here also changes the
                // timestamp the map holds.
                lock (_objSortedLocker)
                {
                    // Keeps the old stamp, because the sorted-list entry is found by timestamp and
                    // must be removed after the new stamp is chosen.
                    DateTime objCachedAt = objPair.Key;
                    objPair.Key = DateTime.Now;
                    // Fix potential problem whne duplicated times occur (because it needs an unique timestamp)
                    while (_lstCurrentItems.ContainsKey(objPair.Key))
                    {
                        objPair.Key = objPair.Key.AddMilliseconds(1);
                    }
                    // The old entry is removed only after the new unique stamp is found, so the
                    // collision loop still sees it. Its stamp is never equal to the new one,
                    // because the new one is at least DateTime.Now.
                    _lstCurrentItems.Remove(objCachedAt);
                    _lstCurrentItems.Add(objPair.Key, objKey);
                }
            }
            /// <summary>
            /// Removes an item given its key
            /// </summary>
            /// <param name="objKey">Item's key</param>
            public void Remove(T2 objKey)
            {
                // The existence check runs inside _objLocker.
                lock (_objLocker)
                {
                    if (!_mapCacheItems.ContainsKey(objKey))
                    {
                        return;
                    }
                    CacheItem<DateTime, T3> objPair = _mapCacheItems[objKey];
                    _lstCurrentItems.Remove(objPair.Key);
                    _mapCacheItems.Remove(objKey);
                }
            }
            /// <summary>
            /// Lists all the cache items' keys
            /// </summary>
            /// <returns>An IEnumerable with all the keys</returns>
            public IList<T2> GetKeys()
            {
                // Returns a copy, so callers can iterate it while the cache changes. The keys are
                // in dictionary order, not recency order.
                lock (_objLocker)
                {
                    return _mapCacheItems.Keys.ToList();
                }
            }
            /// <summary>
            /// Clear all the cache
            /// </summary>
            public void Clear()
            {
                lock (_objLocker)
                {
                    _mapCacheItems.Clear();
                }
                lock (_objSortedLocker)
                {
                    _lstCurrentItems.Clear();
                }
            }
            #endregion

            #region Inner Classes

            /// <summary>
            /// Mutable pair of timestamp and value. Key is rewritten in place whenever the item is
            /// used.
            /// </summary>
            private class CacheItem<TKeyItem, TValueItem>
            {
                private TKeyItem _objKey;
                private TValueItem _objValue;

                public CacheItem(TKeyItem objKey, TValueItem objValue)
                {
                    _objKey = objKey;
                    _objValue = objValue;
                }

                /// <summary>
                /// Cached item's key
                /// </summary>
                public TKeyItem Key
                {
                    get { return _objKey; }
                    set { _objKey = value; }
                }

                /// <summary>
                /// Cached item's value
                /// </summary>
                public TValueItem Value
                {
                    get { return _objValue; }
                    set { _objValue = value; }
                }
            }

            #endregion
        }
    }
}
