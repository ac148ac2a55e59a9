/*
 * Progress tracker used by Restore, which sets Count and Value. OnBegin starts a timer that raises
 * Update each interval, and OnFinnish stops it. All three events are raised under one lock, so
 * handlers never overlap.
 */
using System;
using System.Timers;

namespace Backup.Api
{
	public class StatusHandler
	{
		public delegate void StatusEventHandler(StatusHandler sender, double value, double count);

		private double _Value = 0;
		public double Value
		{
			get { return _Value; }
			internal set { _Value = value; }
		}

		private double _Count = 0;
		public virtual double Count
		{
			get { return _Count; }
			internal set { _Count = value; }
		}

		private bool _Cancel = false;
		public bool Canceling
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		public event StatusEventHandler Update;

		public event StatusEventHandler Begin;

		public event StatusEventHandler Finnish;

		private double time = 0;

		private object _invokeLock = new object();
		private Timer timer = new Timer();

		public StatusHandler(TimeSpan updateInterval)
		{
			timer.Elapsed += (object sender, ElapsedEventArgs e) =>
			{
				if (Update != null)
				{
					lock (_invokeLock)
					{
						// When both values are zero nothing has been reported yet, so the tick is
						// skipped.
						if (Value != 0 || Count != 0)
							Update(this, Value, Count);
					}
				}
			};
			timer.Interval = updateInterval.TotalMilliseconds;
			timer.Enabled = false;
			
			Value = 0;
			// Starting Count at 1 lets Update fire even before any Count is assigned.
			Count = 1;

			Canceling = false;
		}

		internal void OnBegin(){
			timer.Start();
			time = 0;
			if (Begin != null)
				lock (_invokeLock)
					Begin(this, Value, Count);
		}

		internal void OnFinnish()
		{
			timer.Stop();
			if (Finnish != null)
				lock (_invokeLock)
					Finnish(this, Value, Count);
		}
	}
}
