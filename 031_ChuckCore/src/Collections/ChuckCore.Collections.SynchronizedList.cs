using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ChuckCore.Collections {
	/// <summary>
	///     Synchronized List Class
	/// </summary>
	public class SynchronizedList<T> : IList<T> {
		/// <summary>
		/// Raised after Add, AddRange, Remove and Clear, outside the lock, so handlers may read the
		/// list without blocking. Insert, RemoveAt and the indexer setter do not raise it.
		/// </summary>
		public event EventHandler ListChanging;

		/// <summary>
		/// Copies the delegate first so an unsubscribe on another thread between the null check and
		/// the call cannot cause a null reference.
		/// </summary>
		public void InvokeListChangingSync(EventArgs e) {
			var handler = ListChanging;
			if (handler != null) handler(this, e);
		}

		#region Private Variables

		private readonly object _syncLock = new object();
		private readonly List<T> _lst;
		/// <summary>
		/// Keyed by GetHashCode, so two distinct items with equal hash codes share one entry, and
		/// the last one added replaces the earlier one.
		/// </summary>
		private readonly Dictionary<int, T> _dict;

		#endregion

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="initSize">Initialise capacity of List and dictionary, allow to reduce memory allocation</param>
		public SynchronizedList(int initSize = 0) {
			// A size of zero or less falls back to the default capacity rather than throwing.
			_lst = initSize > 0 ? new List<T>(initSize) : new List<T>();
			_dict = initSize > 0 ? new Dictionary<int, T>(initSize) : new Dictionary<int, T>();
		}

		/// <summary>
		///     Gets the list SyncRoot
		///     Useful when SynchronizedList is cast into an ICollection
		/// </summary>
		/// <value>SyncRoot value</value>
		public object SyncRoot {
			// Callers that lock this object serialise with every member of the list, since all of
			// them use the same lock.
			get { return _syncLock; }
		}

		/// <summary>
		///     Copy the collection to a pre-allocated array
		/// </summary>
		/// <param name="array">Array where collection will be copied to</param>
		/// <param name="arrayIndex">Starting index for copy</param>
		/// <remarks>
		///     Please refer to http://msdn.microsoft.com/en-us/library/bb338033.aspx
		/// </remarks>
		public void CopyTo(T[] array, int arrayIndex) {
			lock (_syncLock) {
				_lst.CopyTo(array, arrayIndex);
			}
		}

		/// <summary>
		/// See <see cref="ICollection{T}"/>.
		/// </summary>
		bool ICollection<T>.Remove(T item) {
			lock (_syncLock) {
				// Removes the hash entry even when the list still holds another item with the same
				// hash code.
				var key = item.GetHashCode();
				if (_dict.ContainsKey(key)) _dict.Remove(key);
				return _lst.Remove(item);
			}
		}

		/// <summary>
		///     Number of elements in the collection
		/// </summary>
		/// <value>Element count</value>
		/// <remarks>
		///     If the collection is being modified, count value is unreliable
		/// </remarks>
		public int Count {
			// The value can be stale as soon as the lock is released.
			get { lock (_syncLock) return _lst.Count; }
		}

		/// <summary>
		///     Read-only status of collection (Always false)
		/// </summary>
		/// <value>Always false</value>
		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		///     Removes the specified item from a list.
		/// </summary>
		/// <param name="obj">Object to remove</param>
		/// <remarks>
		///     Removal of items from a collection may cause the indexes for subsequent
		///     items to change. This may be an expensive operation depending upon the
		///     collection implementation.
		/// </remarks>
		public void Remove(T obj) {
			lock (_syncLock) {
				var key = obj.GetHashCode();
				if (_dict.ContainsKey(key)) _dict.Remove(key);
				_lst.Remove(obj);
			}
			// Raised even when nothing was removed.
			InvokeListChangingSync(new EventArgs());
		}

		/// <summary>
		///     Checks for the existence of an element in the collection.
		/// </summary>
		/// <param name="obj">Item to search for</param>
		/// <returns>True if item found, false otherwise</returns>
		public bool Contains(T obj) {
			lock (_syncLock) {
				// Membership is decided by Equals against the items in the list.
				return _lst.Contains(obj);
			}
		}

		/// <summary>
		///     Insert an object into the collection
		/// </summary>
		/// <param name="obj">Object to insert</param>
		/// <remarks>
		///     Inserted items are always placed at the last index
		/// </remarks>
		public void Add(T obj) {
			lock (_syncLock) {
				_lst.Add(obj);
				var key = obj.GetHashCode();
				// Removing first avoids the ArgumentException that Dictionary.Add throws on a
				// duplicate key.
				if (_dict.ContainsKey(key)) _dict.Remove(key);
				_dict.Add(obj.GetHashCode(), obj);
			}
			InvokeListChangingSync(new EventArgs());
		}

		/// <summary>
		///     Removes all elements from the collection.
		/// </summary>
		public void Clear() {
			lock (_syncLock) {
				_lst.Clear();
				_dict.Clear();
			}
			InvokeListChangingSync(new EventArgs());
		}

		public void AddRange(List<T> objList) {
			lock (_syncLock) {
				// The whole batch is added under one lock, so readers see either none or all of
				// it, and only one change event follows.
				_lst.AddRange(objList);
				foreach (var obj in objList) {
					var key = obj.GetHashCode();
					if (_dict.ContainsKey(key)) _dict.Remove(key);
					_dict.Add(obj.GetHashCode(), obj);
				}
			}
			InvokeListChangingSync(new EventArgs());
		}

		/// <summary>
		///     Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <value>
		///     An System.Collections.IEnumerator that can be used to
		///     iterate through the collection.
		/// </value>
		/// <remarks>
		///     Enumerator works on a copy of the collection. If the actual collection
		///     is modified after the Enumerator is created, we will continue to work
		///     with stale collection.
		///     Note that this routine could potentially be an expensive operation
		///     as it does a copy of the entire collection.
		/// </remarks>
		public IEnumerator<T> GetEnumerator() {
			// Copies under the lock so callers can enumerate while other threads change the list;
			// the copy costs O(n) per call.
			lock (_syncLock) {
				var arrCopy = new List<T>(_lst.Count);
				arrCopy.AddRange(_lst);
				return arrCopy.GetEnumerator();
			}
		}

		/// <summary>
		///     Returns an enumerator that can iterate through a collection. (Explicit)
		/// </summary>
		/// <remarks>
		///     See <see cref="IEnumerable.GetEnumerator" />.
		/// </remarks>
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		///     Determines the index of a specific item in the <see cref="SynchronizedList{T}" />.
		/// </summary>
		/// <param name="item">The object to find in the <see cref="SynchronizedList{T}" />.</param>
		/// <returns>
		///     The index of <paramref name="item" /> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(T item) {
			lock (_syncLock) {
				return _lst.IndexOf(item);
			}
		}

		/// <summary>
		///     Inserts an item to the <see cref="SynchronizedList{T}" /> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="item" /> should be inserted.</param>
		/// <param name="item">The object to insert into the <see cref="SynchronizedList{T}" />.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		///     <paramref name="index" /> is not a valid index in the
		///     <see cref="SynchronizedList{T}" />.
		/// </exception>
		/// <remarks>
		///     Inserting items to a <see cref="SynchronizedList{T}" /> at a specific index may be an expensive operation depending on the
		///     collection implementation.
		/// </remarks>
		public void Insert(int index, T item) {
			lock (_syncLock) {
				// The hash entry is refreshed like Add, but no ListChanging event is raised.
				_lst.Insert(index, item);
				var key = item.GetHashCode();
				if (_dict.ContainsKey(key)) _dict.Remove(key);
				_dict.Add(item.GetHashCode(), item);
			}
		}

		/// <summary>
		///     Removes the <see cref="SynchronizedList{T}" /> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		///     <paramref name="index" /> is not a valid index in the
		///     <see cref="SynchronizedList{T}" />.
		/// </exception>
		/// <remarks>
		///     Removing items from a <see cref="SynchronizedList{T}" /> at a specific index may be an expensive operation depending on the
		///     collection implementation.
		/// </remarks>
		public void RemoveAt(int index) {
			lock (_syncLock) {
				var delItem = _lst[index];
				_lst.RemoveAt(index);
				// Drops the hash key even if another remaining item shares it.
				_dict.Remove(delItem.GetHashCode());
			}
		}

		/// <summary>
		///     Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		///     <paramref name="index" /> is not a valid index in the
		///     <see cref="SynchronizedList{T}" />.
		/// </exception>
		/// <remarks>
		///     Retrieving or changing the values of some element in the collection at a specific
		///     index may be an expensive operation depending on the collection implementation.
		/// </remarks>
		public T this[int index] {
			get {
				lock (_syncLock) {
					return (_lst[index]);
				}
			}
			set {
				lock (_syncLock) {
					// The replaced item's hash entry is dropped before the new one is added.
					_dict.Remove(_lst[index].GetHashCode());
					_lst[index] = value;
					var key = value.GetHashCode();
					if (_dict.ContainsKey(key)) _dict.Remove(key);
					_dict.Add(value.GetHashCode(), value);
				}
			}
		}

		/// <summary>
		/// Returns a new list; items not of type T1, including nulls, are skipped.
		/// </summary>
		public List<T1> GetListOfType<T1>() {
			lock (_syncLock) {
				return _lst.OfType<T1>().ToList();
			}
		}

		/// <summary>
		/// Returns a snapshot, so later changes to the list are not reflected.
		/// </summary>
		public IEnumerable<T> GetCopyOfElements() {
			lock (_syncLock) {
				var arrCopy = new List<T>();
				arrCopy.AddRange(_lst);
				return arrCopy;
			}
		}
	}
}
