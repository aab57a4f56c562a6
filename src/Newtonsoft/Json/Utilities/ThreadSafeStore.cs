/*
 * Memoizes a creator function per key for concurrent use. Get reads the current dictionary without
 * taking a lock. AddValue swaps in a fresh copy under the lock, so readers never see a dictionary
 * while it is changing.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	internal class ThreadSafeStore<TKey, TValue>
	{
		private readonly object _lock = new object();
		private Dictionary<TKey, TValue> _store;
		private readonly Func<TKey, TValue> _creator;

		public ThreadSafeStore(Func<TKey, TValue> creator)
		{
			if (creator == null)
				throw new ArgumentNullException("creator");

			_creator = creator;
		}

		public TValue Get(TKey key)
		{
			if (_store == null)
				return AddValue(key);

		    TValue value;
		    if (!_store.TryGetValue(key, out value))
		        return AddValue(key);

            return value;
		}

		private TValue AddValue(TKey key)
		{
			// The creator runs outside the lock, so racing threads may both call it for one key;
			// each then returns the first value stored.
			TValue value = _creator(key);

			lock (_lock)
			{
				if (_store == null)
				{
					_store = new Dictionary<TKey, TValue>();
					_store[key] = value;
				}
				else
				{
					// double check locking
					TValue checkValue;
					if (_store.TryGetValue(key, out checkValue))
						return checkValue;

					// The store is copied rather than changed in place, because unlocked readers
					// may still hold the old dictionary.
					Dictionary<TKey, TValue> newStore = new Dictionary<TKey, TValue>(_store);
					newStore[key] = value;

					_store = newStore;
				}

				return value;
			}
		}
	}
}
