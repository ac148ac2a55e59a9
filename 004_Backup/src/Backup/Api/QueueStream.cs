/*
 * Blocking queue that hands values from producer threads to consumer threads. Enqueue adds under a
 * lock and signals an event when the queue was empty. Dequeue takes an item, or waits on that
 * event and retries. Dispose marks the queue canceled and wakes any waiting reader, which then
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Backup.Api
{
	public class QueueStream<ValueType> : IDisposable
	{
		private bool canceled = false;
		private Queue<ValueType> stream = new Queue<ValueType>();
		private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
		private object enqueueLock = new object();
		private object dequeueLock = new object();

		public int Count
		{
			get
			{
				return stream.Count;
			}
		}

		public void Enqueue(ValueType value)
		{
			lock (enqueueLock)
			{
				// Signal only on the empty-to-non-empty transition, because a waiting reader
				// blocks on this event.
				if (stream.Count == 0)
				{
					autoResetEvent.Set();
				}
				stream.Enqueue(value);
			}
		}

		private ValueType _Dequeue()
		{
			return stream.Dequeue();
		}

		private bool _Dequeue(out ValueType e)
		{
			bool ret = true;
			bool wait = false;
			lock (enqueueLock)
			{
				if (stream.Count > 0)
				{
					e = _Dequeue();
				}
				else
				{
					e = default(ValueType);
					wait = true;
					ret = false;
				}
			}
			// Empty queue: wait for the next signal, then retry, unless the queue was canceled
			// before or after the wait.
			if (wait)
				if (!canceled)
					if (autoResetEvent.WaitOne())
						if (!canceled)
							ret = _Dequeue(out e);
			return ret;
		}

		public bool Dequeue(out ValueType item)
		{
			lock (dequeueLock)
			{
				if(!canceled)
					return _Dequeue(out item);
				item = default(ValueType);
				return false;
			}
		}

		public void WaitForMaxCount(int count)
		{
			// Polls every 500 ms until at most count items remain.
			while (stream.Count > count)
				Thread.Sleep(500);
		}

		public void WaitForEnd()
		{
			WaitForMaxCount(0);
		}

		public void Dispose()
		{
			canceled = true;
			lock (enqueueLock)
			{
				autoResetEvent.Set();
				autoResetEvent.Close();
				autoResetEvent.Dispose();
			}
		}
	}
}
