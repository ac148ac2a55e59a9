using System.Collections;
using System.Collections.Generic;

namespace ChuckCore.Collections {
	/// <summary>
	/// a thread-save collection
	/// </summary>
	internal class StateCollection<T> : ICollection<T> {
		#region Fields

		/// <summary>
		/// Being a HashSet, duplicates are ignored and Add does not report whether the item was
		/// new.
		/// </summary>
		private readonly ISet<T> _collection = new HashSet<T>();
		private readonly object _syncRoot = new object();

		#endregion

		public void Add(T item) {
			lock (SyncRoot) _collection.Add(item);
		}

		public void Clear() {
			lock (SyncRoot) _collection.Clear();
		}

		public bool Contains(T item) {
			lock (SyncRoot) return _collection.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex) {
			lock (SyncRoot) _collection.CopyTo(array, arrayIndex);
		}

		public bool Remove(T item) {
			lock (SyncRoot) {
				return _collection.Remove(item);
			}
		}

		public int Count {
			get {
				lock (SyncRoot) return _collection.Count;
			}
		}

		public bool IsReadOnly {
			get {
				lock (SyncRoot) return _collection.IsReadOnly;
			}
		}

		public object SyncRoot {
			get { return _syncRoot; }
		}

		public bool IsSynchronized {
			get { return true; }
		}

		/// <summary>
		/// The enumerator runs over a copy taken under the lock, so other threads may
		/// modify the set while it is iterated.
		/// </summary>
		public IEnumerator GetEnumerator() {
			lock (SyncRoot) return new List<T>(_collection).GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			lock (SyncRoot) return new List<T>(_collection).GetEnumerator();
		}
	}
}
