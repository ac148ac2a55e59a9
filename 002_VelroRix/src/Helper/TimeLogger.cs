/*
 * Collects start and finish times of named components in two static lists and writes their
 * durations to the application log. StartComponent stores the start time. ComponentFinished pairs
 * a name with its first recorded start and a caller-supplied end time. PrintReport logs every
 * finished entry, ordered by end time. Nothing is ever removed, so repeated reports repeat earlier
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AbDefault;

namespace VelroRix.Helper
{
    internal class TimeLogger
    {
        private static readonly List<Tuple<string, DateTime, DateTime>> _componentTimes =
            new List<Tuple<string, DateTime, DateTime>>();

        private static readonly List<Tuple<string, DateTime, DateTime>> _finishedComponents =
            new List<Tuple<string, DateTime, DateTime>>();

        public static void StartComponent(string name)
        {
             _componentTimes.Add(new Tuple<string, DateTime, DateTime>(name, DateTime.Now, DateTime.Now));
        }

        public static void ComponentFinished(string name, DateTime dateTime)
        {
            // An unknown name is ignored; if a name was started twice, the earliest start is used.
            var componentTime = _componentTimes.FirstOrDefault(x => x.Item1.Equals(name));
            if (componentTime != null)
            {
                var tuple = new Tuple<string, DateTime, DateTime>(componentTime.Item1, componentTime.Item2, dateTime);
                _finishedComponents.Add(tuple);
            }
        }

        public static void PrintReport()
        {
            _finishedComponents.Sort((a, b) => a.Item3.CompareTo(b.Item3));
            AbstractApplication.Log.Info("Start Report");
            AbstractApplication.Log.Info("------------------------------");
            foreach (var finishedComponent in _finishedComponents)
            {
                AbstractApplication.Log.Info($"{finishedComponent.Item1} :{finishedComponent.Item3 - finishedComponent.Item2}");
            }

            AbstractApplication.Log.Info("------------------------------");
        }
    }
}
