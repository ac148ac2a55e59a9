using System;
using System.Collections.Generic;

namespace WashAndGo.Dialog.Schedule
{
    public enum ETypeOfContainer { Daily, Weekly }

    /// <summary>
    /// When an own schedule cleans: the time of day, and every Interval days or weeks.
    /// </summary>
    public abstract class Container
    {
        public abstract ETypeOfContainer Type { get; }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public int Interval { get; set; }
    }

    public class DailyContainer : Container
    {
        public override ETypeOfContainer Type => ETypeOfContainer.Daily;

        /// <summary>Every workday instead of every Interval days; the dialog keeps it as Interval -1.</summary>
        public bool EveryWorkday => Interval < 0;
    }

    public class WeeklyContainer : Container
    {
        public override ETypeOfContainer Type => ETypeOfContainer.Weekly;

        public List<DayOfWeek> Days { get; set; } = new List<DayOfWeek>();
    }
}
