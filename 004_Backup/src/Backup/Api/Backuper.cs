/*
 * Adds files to a backup container concurrently. Each file is read in chunks of at most
 * Packet.PacketSize, optionally Snappy-compressed and encrypted, and copied into a shared 64 MB
 * buffer along with a record of its offset. When a chunk would overflow the buffer, or at the end
 * of a batch, flush hands the buffer to a pool thread that writes it to BackupStream and registers
 * each chunk's absolute range in the index. Write errors are stored and rethrown on the next flush
 * or at batch end, a timer commits the index every 30 seconds, and Dispose waits for pending
 * writes before the base class appends the index.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Backup.Api.Compression;
using System.Data;
using System.Threading.Tasks;
using ZetaLongPaths;
using System.Timers;
namespace Backup.Api
{
	public class Backuper : BackupPacketLayer, IDisposable
	{
		public delegate void ErrorHandler(object sender, Exception e);

		/// <summary>
		/// Files skipped with their error; parallel workers append under m_waitingLock.
		/// </summary>
		private List<KeyValuePair<string, Exception>> m_notBackuped;

		private static long s_MAX_BUFFER = 1024 * 1024 * 64; //64MB;

		private byte[] m_mem = new byte[s_MAX_BUFFER];

		/// <summary>
		/// One record per buffered chunk; m_mem, m_memPosition and m_files are swapped together
		/// only under m_threadLockObject.
		/// </summary>
		private List<_File> m_files = new List<_File>();
		private CompressionLevels m_compressionLevel;

		private int m_memPosition;
		private object m_lock = new object();

		private object m_threadLock = new object();
		private object m_threadLockObject = new object();

		private object m_writeExceptionLock = new object();
		private object m_waitingLock = new object();

		/// <summary>
		/// Count of flush writers queued but not finished; Dispose spins until it reaches zero.
		/// </summary>
		private uint m_threadCount;
		/// <summary>
		/// Set by Dispose(true) so running parallel loops stop taking new files.
		/// </summary>
		private bool m_stopped = false;
		/// <summary>
		/// True while a flush write is pending; _read raises reader priority only when it is false.
		/// </summary>
		private bool m_isWriting;

		private ByteShiftCipher m_cipher;

		private Exception m_writeException;
		/// <summary>
		/// Makes a stored write exception surface only once, although several paths call
		/// checkThrows.
		/// </summary>
		private bool m_writeExceptionBreak;
		public bool m_isDispose = false;

		private SnappyCompression m_snappyCompression = new SnappyCompression();
		private System.Timers.Timer m_timer = new System.Timers.Timer(1000*30);

		/// <summary>
		/// Starts signalled; each flush waits on it and its writer sets it only after taking
		/// m_writeExceptionLock, so writers take that lock, and write, in queue order.
		/// </summary>
		AutoResetEvent m_waitingResetEvent = new AutoResetEvent(true);
		
		public List<KeyValuePair<string, Exception>> NotBackuped
		{
			get
			{
				return this.m_notBackuped;
			}
			private set
			{
				this.m_notBackuped = value;
			}
		}

		private Backuper(string file, bool createNew, string password = null)
			: base(file, createNew, password)
		{
			this.CompressionLevel = CompressionLevels.Normal;
			this.NotBackuped = new List<KeyValuePair<string, Exception>>();
			m_timer.Elapsed += m_timer_Elapsed;
			m_timer.Enabled = true;
		}

		public CompressionLevels CompressionLevel
		{
			get { return m_compressionLevel; }
			set { m_compressionLevel = value; }
		}

		public Exception WriteException { get { return m_writeException; } }

		public static Backuper Create(string filename, string password = null)
		{
			return new Backuper(filename, true, password);
		}

		public static Backuper Open(string filename, string password = null)
		{
			return new Backuper(filename, false, password);
		}

		public void AddFiles(BackupFile[] files, int threadCount = 3)
		{
			StatusHandler status = new StatusHandler(TimeSpan.FromSeconds(1));
			AddFiles(files, status, threadCount);
		}

		public void AddFilesAsync(BackupFile[] files, StatusHandler status, int threadCount = 3, ErrorHandler errorHandler = null)
		{
			// The error handler is optional, but OnFinnish is still raised so the status always
			// ends; on success _AddFiles raises it itself.
			ThreadPool.QueueUserWorkItem(((o) =>
			{
				try
				{
					AddFiles(files, status, threadCount);
				}
				catch (Exception e)
				{
					if (errorHandler != null)
						errorHandler(this, e);
					status.OnFinnish();
				}
			}));
		}

		public void AddFiles(BackupFile[] files, StatusHandler status, int threadCount = 3)
		{
			_AddFiles(files, status, threadCount);
		}

		private void _AddFiles(BackupFile[] files, StatusHandler status, int threadCount)
		{
			// Clearing the error state lets a new batch run after an earlier batch threw.
			m_writeException = null;
			m_writeExceptionBreak = false;

			// m_lock serialises whole batches and Dispose so their final flushes don't interleave.
			lock (m_lock)
			{
				status.Count = files.Length;
				status.Value = 0;
				status.OnBegin();

				ParallelOptions options = new ParallelOptions();
				options.MaxDegreeOfParallelism = threadCount;
				Parallel.ForEach(files, options, (f) =>
				{
					if (m_stopped == false)
					{
						AddFile(f);
						status.Value = status.Value + 1;
					}
				}
				);

				// Pushes out the partly filled buffer so every chunk of this batch is written and
				// indexed.
				BeginFlush();

				// Taking this lock waits for the queued writer to finish, so an error from the
				// final write is seen here.
				lock (m_writeExceptionLock)
				{
					checkThrows();
				}

				status.OnFinnish();
			}
		}

		public void StartAddFilesFromQueueStream(QueueStream<BackupFile> queueStream, EventHandler readyHandler, ErrorHandler errorHandler, int threadCount = 3)
		{
			ThreadPool.QueueUserWorkItem(((o) =>
			{
				m_writeException = null;
				m_writeExceptionBreak = false;
				lock (m_lock)
				{
					try
					{
						Exception ex = null;
						// threadCount workers drain the queue; any worker error or stored write
						// error stops the others at their next dequeue check.
						Parallel.For(0, threadCount, (index) =>
						{
							try
							{
								BackupFile file;
								while (queueStream.Dequeue(out file) && ex == null && m_writeException == null)
								{
									AddFile(file);
								}
							}
							catch (Exception e)
							{
								ex = e;
							}
						});

						if (ex != null)
						{
							throw ex;
						}



						BeginFlush();

						lock (m_writeExceptionLock)
						{
							checkThrows();
						}
						// Callbacks run on their own pool threads instead of on this thread inside
						// m_lock.
						ThreadPool.QueueUserWorkItem(((o1) => readyHandler(this, null)));
					}
					catch (Exception e)
					{
						ThreadPool.QueueUserWorkItem(((o1) => errorHandler(this, e)));
					}
				}
			}));
		}

		/// <summary>
		/// The old array and list go to the writer thread, so fresh ones replace them rather than
		/// being cleared.
		/// </summary>
		public void BeginFlush()
		{
			lock (m_threadLockObject)
			{
				int memPosition = m_memPosition;
				List<_File> files = this.m_files;
				flush(this.m_mem, memPosition, files);
				m_mem = new byte[s_MAX_BUFFER];
				m_memPosition = 0;
				m_files = new List<_File>();
			}
		}

		public void AddFile(BackupFile file)
		{
			bool isTouched = false;
			bool throwException = false;
			try
			{
				using (FileStream inputStream = new ZlpFileInfo(file.Path).OpenRead())
				{
					file.Length = inputStream.Length;
					int partCount = 0;
					int parts = 0;

					if (file.Length != 0)
					{
						// Estimated chunk count; a file of 2.5 packets gives 3, but an exact 2
						// packets also gives 3, corrected below once only 2 chunks were read.
						parts = (int)((float)file.Length / (float)Packet.PacketSize) + 1;
						isTouched = true;

						ICompression compresssion = null;
						if (CompressionLevel == CompressionLevels.Normal)
						{
							compresssion = m_snappyCompression;
						}

						MyClass myClass = new MyClass();
						myClass.m_resetEvent = new AutoResetEvent(false);
						try
						{
							// Registers the file in the index on a pool thread while the first
							// chunk is read, so file.Id is set before addData uses it.
							ThreadPool.QueueUserWorkItem(((e) =>
							{
								try
								{
									getPacket(file, parts);
									myClass.m_resetEvent.Set();
								}
								catch (Exception myP)
								{
									myClass.ex = myP;
									try
									{
										myClass.m_resetEvent.Set();
									}
									catch (ObjectDisposedException)
									{
										// The reading thread has already left and disposed the event.
									}
								}
							}));

							CompressionMode compressionMode = CompressionMode.None;
							bool hasCompressed;
							// Marks a failure in the first read as a source-file problem, which is
							// recorded in NotBackuped instead of rethrown.
							throwException = true;
							byte[] pbData = _read(inputStream, compresssion, out hasCompressed);
							throwException = false;
							myClass.m_resetEvent.WaitOne();
							if (myClass.ex != null)
								throw myClass.ex;

							// An empty array from _read marks the end of the file.
							while (pbData.Length != 0)
							{
								if (hasCompressed)
								{
									if (compresssion is GzipCompression)
									{
										compressionMode = CompressionMode.GZip;
									}
									else if (compresssion is QuickLzCompression)
									{
										compressionMode = CompressionMode.QuickLZ;
									}
									else if (compresssion is SnappyCompression)
									{
										compressionMode = CompressionMode.Snappy;
									}
									else
									{
										compressionMode = CompressionMode.None;
									}
								}
								else
								{
									compressionMode = CompressionMode.None;
								}
								partCount++;
								addData(file.Id, this.BackupStream, pbData, pbData.Length, compressionMode);

								pbData = null;
								pbData = _read(inputStream, compresssion, out hasCompressed);
							}
							pbData = null;
						}
						finally
						{
							if (myClass.m_resetEvent != null)
								myClass.m_resetEvent.Dispose();
						}
					}
					else
					{
						// Empty files are registered with zero parts and no data.
						getPacket(file, 0);
					}

					if (partCount != parts)
					{
						Index.SetFilePartCount(file.Id, partCount);
					}
				}
			}
			catch (Exception e)
			{
				// Errors after reading began, other than in the first read, abort the batch;
				// others are recorded in NotBackuped only if the file still exists and the error
				// isn't FileNotFoundException.
				if (isTouched && !throwException)
				{
					throw e;
				}
				else
				{
					if (!(e is FileNotFoundException) && ZlpIOHelper.FileExists(file.Path))
					{
						lock (m_waitingLock)
						{
							NotBackuped.Add(new KeyValuePair<string, Exception>(file.Path, e));
						}
					}
				}
			}
			file = null;
		}

		private byte[] _read(Stream inputStream, ICompression compression, out bool isCompressed)
		{
			byte[] outputData = null;

			// Reads at most one packet; with 10 bytes left and a larger PacketSize, a 10-byte
			// array is allocated.
			int logicalPacketSize = Packet.PacketSize;
			long packetSize = (inputStream.Length - inputStream.Position);
			if (packetSize > logicalPacketSize)
			{
				packetSize = logicalPacketSize;
			}
			byte[] inputData = new byte[packetSize];
			int length = inputStream.Read(inputData, 0, inputData.Length);

			if (length > 0)
			{
				bool changed = false;

				//Check Priority
				if (!m_isWriting)
				{
					System.Threading.Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
					changed = true;
				}

				//Resize inputData need the correct Length break Compression.Compress(inputData);
				if (length < inputData.Length)
				{
					byte[] resizeData = new byte[length];
					Buffer.BlockCopy(inputData, 0, resizeData, 0, length);
					inputData = null;
					inputData = resizeData;
				}
				//Compress
				if (compression != null)
				{
					byte[] compressionData = compression.Compress(inputData);
					// Compressed output is kept only when strictly smaller; otherwise the raw
					// chunk is stored with mode None.
					if (compressionData.Length < inputData.Length)
					{
						isCompressed = true;
						outputData = compressionData;
					}
					else
					{
						isCompressed = false;
						outputData = inputData;
					}
					compressionData = null;
				}
				else
				{
					isCompressed = false;
					outputData = inputData;
				}
				inputData = null;

				//Encrypt if Protected.
				if (Index.IsProtected)
				{
					// Double-checked creation so parallel readers share one cipher, built from the
					// password's length.
					if (m_cipher == null)
					{
						lock (m_waitingLock)
						{
							if (m_cipher == null)
							{
								m_cipher = new ByteShiftCipher((byte)Index.Password.Length);
							}
						}
					}
					if (outputData.Length != 0)
						outputData = m_cipher.Encrypt(outputData);
				}

				if (changed)
				{
					System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Normal;
				}
				return outputData;
			}
			else
			{
				inputData = null;
				isCompressed = false;
				return new byte[0];
			}
		}

		private void addData(long fileId, Stream backupStream, byte[] dataPart, int dataPartLength, CompressionMode compressionMode)
		{
			lock (m_threadLockObject)
			{
				// A chunk that doesn't fit forces a flush of the current buffer first.
				if ((m_memPosition + dataPartLength) > m_mem.Length)
				{
					int memPosition = m_memPosition;
					List<_File> files = this.m_files;
					flush(this.m_mem, memPosition, files);
					m_mem = new byte[s_MAX_BUFFER];
					m_memPosition = 0;
					m_files = new List<_File>();
				}
				Buffer.BlockCopy(dataPart, 0, m_mem, m_memPosition, dataPartLength);
				_File stream = new _File();
				stream.id = fileId;
				// Offset within m_mem; flush adds the stream position where the buffer lands.
				stream.pos = m_memPosition;
				stream.size = dataPartLength;
				stream.compressionMode = compressionMode;
				this.m_files.Add(stream);
				m_memPosition += dataPartLength;
			}
			dataPart = null;
		}

		private void checkThrows()
		{
			if (m_writeException != null && !m_writeExceptionBreak)
			{
				m_writeExceptionBreak = true;
				throw m_writeException;
			}
		}

		private void flush(byte[] mem, int memCount, List<_File> files)
		{
			MyClass myClass = new MyClass();
			myClass.m_resetEvent = new AutoResetEvent(false); 
		
			try
			{
				// A stored error from an earlier write is thrown before another write is queued.
				checkThrows();
				lock (m_threadLock)
				{
					m_threadCount++;
				}
				m_isWriting = true;

				m_waitingResetEvent.WaitOne();
				ThreadPool.QueueUserWorkItem(((o) =>
				{
					System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Highest;
					long backupStart = 0;

					lock (m_writeExceptionLock)
					{
						// The caller and the next flush are released only once this writer holds
						// the lock.
						myClass.m_resetEvent.Set();
						m_waitingResetEvent.Set();

						try
						{

							backupStart = BackupStream.Position;
							BackupStream.Write(mem, 0, memCount);
							m_isWriting = false;
							foreach (_File stream in files)
							{
								// A buffer written at stream offset 1000 with a chunk at buffer
								// offset 200, size 50, gives range 1200–1250.
								long pos = (backupStart + stream.pos);
								Index.AddFileParts(stream.id, pos, (pos + stream.size), stream.compressionMode);
							}
						}
						catch (Exception e)
						{
							// Stored instead of thrown because this runs on a pool thread;
							// checkThrows raises it later.
							m_writeException = e;
						}

						lock (m_threadLock)
						{
							m_threadCount--;
						}
					}
					mem = null;
				}));
				// Returns once the writer holds the lock, not when the write has finished.
				myClass.m_resetEvent.WaitOne();
			}
			finally
			{
				if (myClass.m_resetEvent != null)
				{
					myClass.m_resetEvent.Dispose();
				}
			}
		}

		
		public override void Dispose()
		{
			Dispose(false);
		}

		public void Dispose(bool cancel)
		{
			if (!m_isDispose)
			{
				m_isDispose = true;
				m_timer.Enabled = false;
				m_timer.Dispose();
				// Cancelling makes parallel loops skip their remaining files.
				m_stopped = cancel;
				lock (m_lock)
				{
					if (m_memPosition > 0)
						BeginFlush();

					bool wait = true;
					// Busy-waits until every queued writer has finished.
					while (wait)
					{
						lock (m_threadLock)
						{
							if (m_threadCount == 0)
								wait = false;
						}
					}

					lock (m_writeExceptionLock)
					{
						try
						{
							checkThrows();
						}
						finally
						{
							// The base disposal appends the index and header even when a stored
							// error is rethrown.
							base.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Hand-off between a pool thread and the waiting caller: a signal plus any error raised.
		/// </summary>
		private sealed class MyClass 
		{
			public AutoResetEvent m_resetEvent;
			public Exception ex;
		}

		private sealed class _File
		{
			public long id { get; set; }
			public long pos { get; set; }
			public long size { get; set; }
			public CompressionMode compressionMode { get; set; }
		}

		/// <summary>
		/// Commits the index and starts a new transaction; failures are ignored and the next tick
		/// calls again.
		/// </summary>
		void m_timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				Index.CommitAndBeginTransaction();
			}
			catch
			{ }
		}
	}
}
