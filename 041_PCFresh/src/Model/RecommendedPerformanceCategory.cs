/*
 * Groups performance entries under one named heading for the view, with a counter of
 * recommendations shown beside it. Each setter raises a change notification. Replacing the
 * collection notifies the binding, while adds and removes inside it are reported by
 * ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using AbCommons.ViewModels;
using RecommendationProvider.Model;
using PerformanceManager.Interfaces;

namespace PCFresh.Model
{
    public class RecommendedPerformanceCategory : BaseViewModel
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                InvokePropertyChanged(nameof(Name));
            }
        }

        private ObservableCollection<RecommendedPerformanceEntry> _performanceEntries;
        public ObservableCollection<RecommendedPerformanceEntry> PerformanceEntries
        {
            get { return _performanceEntries;}
            set
            {
                _performanceEntries = value;
                InvokePropertyChanged(nameof(PerformanceEntries));
            }
        }

        /// <summary>
        /// Set from outside; nothing here recounts it from PerformanceEntries, so it changes only
        /// when assigned.
        /// </summary>
        private int _recommendationCounter;
        public int RecommendationCounter
        {
            get { return _recommendationCounter;}
            set
            {
                _recommendationCounter = value;
                InvokePropertyChanged(nameof(RecommendationCounter));
            }
        }
    }
}
