using System;

namespace AbAutostartManager.Model.TimeTriggers
{
    /// <summary>
    /// Starts the task every DaysInterval days from the start time on.
    /// </summary>
    public class DailyTimeTrigger : TimeTrigger
    {
        public DailyTimeTrigger(DateTime startBoundary, short daysInterval, bool enabled) : base(startBoundary, enabled)
        {
            DaysInterval = daysInterval;
        }

        public short DaysInterval { get; }
    }
}
