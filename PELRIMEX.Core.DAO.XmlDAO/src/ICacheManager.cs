/*
 * Declares a keyed cache contract: check, fetch, list keys, update, remove and clear entries by
 * key.
 */
using System.Collections.Generic;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	internal interface ICacheManager<TKey, TValue>
	{
		void Clear();

		bool Contains(TKey objKey);

		TValue GetItem(TKey objKey);

		IList<TKey> GetKeys();

		void Remove(TKey objKey);

		void Update(TKey objKey, TValue objValue);
	}
}
