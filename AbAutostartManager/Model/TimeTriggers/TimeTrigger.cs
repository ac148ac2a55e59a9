using System;

namespace AbAutostartManager.Model.TimeTriggers
{
    /// <summary>
    /// A start time for a time-triggered task.
    /// </summary>
    public abstract class TimeTrigger
    {
        protected TimeTrigger(DateTime startBoundary, bool enabled)
        {
            StartBoundary = startBoundary;
            Enabled = enabled;
        }

        public DateTime StartBoundary { get; }

        public bool Enabled { get; }
    }
}
