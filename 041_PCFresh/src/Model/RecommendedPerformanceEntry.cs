/*
 * Binds one performance setting to the view together with its optional recommendation and the kind
 * of value it holds. It does not derive from AbstractRecommended but declares its own category
 * constants and Category field with the same strings. Every setter raises a change notification.
 */
using System;
using AbCommons.Helper;
using AbCommons.ViewModels;
using PerformanceManager.Interfaces;
using RecommendationProvider.Model;
using PCFresh.Model.Enums;

namespace PCFresh.Model
{
    public class RecommendedPerformanceEntry : BaseViewModel
    {
        public const string IS_RECOMMENDED = "isRecommended";
        public const string NOT_RECOMMENDED = "notRecommended";
        private string _category = NOT_RECOMMENDED;
        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                InvokePropertyChanged(nameof(Category));
            }
        }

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

        private IPerformanceEntry _performanceEntry;
        public IPerformanceEntry PerformanceEntry
        {
            get { return _performanceEntry;}
            set
            {
                _performanceEntry = value;
                InvokePropertyChanged(nameof(PerformanceEntry));
            }
        }

        /// <summary>
        /// Unlike RecommendedAutostart and RecommendedService, setting this does not touch
        /// Category, which stays NOT_RECOMMENDED until it is assigned directly.
        /// </summary>
        private Recommendation _recommendation;
        public Recommendation Recommendation
        {
            get { return _recommendation;}
            set
            {
                _recommendation = value;
                InvokePropertyChanged(nameof(Recommendation));
            }
        }

        /// <summary>
        /// Nullable, so an entry can exist with no value type assigned; null is the starting state.
        /// </summary>
        private PerformanceSettingsEnum? _valueType;
        public PerformanceSettingsEnum? ValueType
        {
            get { return _valueType;}
            set
            {
                _valueType = value;
                InvokePropertyChanged(nameof(ValueType));
            }
        }
    }
}
