using System.Collections.Generic;

namespace PELRIMEX.Interface.Cache
{
    /// <summary>
    /// Keyed cache contract. Update serves both to add and to replace an entry.
    /// </summary>
    interface ICacheManager<TKey, TValue>
    {
        void Clear();
        bool Contains(TKey objKey);
        TValue GetItem(TKey objKey);
        IList<TKey> GetKeys();
        void Remove(TKey objKey);
        void Update(TKey objKey, TValue objValue);
    }
}
