using System;
using System.Collections.Generic;
using AbCommons.ViewModels;
using AbMft;

namespace FusionLogic.Models
{
    /// <summary>
    /// Elements will be shown during the process to inform the user
    /// </summary>
    public class Analytics : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Will be set to true if a 'Cancel' will be invoked in detect process
        /// </summary>
        public bool ScanCanceled { get; set; } = false;
        /// <summary>
        /// Will be set to true if a 'Cancel' will be invoked in replace process
        /// </summary>
        public bool ReplacementCanceled { get; set; } = false;
        /// <summary>
        /// Each setter goes through SetProperty so bound views are notified of changes.
        /// </summary>
        private long _possibleSavings;
        /// <summary>
        /// Contains the possible triable savings if all duplicates would be replaced
        /// </summary>
        public long PossibleSavings { get { return _possibleSavings; } set { SetProperty(ref _possibleSavings, value); } }

        private long _actualSavings;
        /// <summary>
        /// Contains the amount of disk space which was actually saved after replacement process has been finished
        /// </summary>
        public long ActualSavings { get { return _actualSavings; } set { SetProperty(ref _actualSavings, value); } }

        /// <summary>
        /// Contains all found duplicate count
        /// </summary>
        private long _totalDuplicates;
        /// <summary>
        /// Together with Replacements, this gives NotAppliedReplacements.
        /// </summary>
        public long TotalDuplicates { get { return _totalDuplicates; } set { SetProperty(ref _totalDuplicates, value); } }

        /// <summary>
        /// Successfull replaced duplicate items counter
        /// </summary>
        private long _replacements;
        public long Replacements { get { return _replacements; } set { SetProperty(ref _replacements, value); } }

        /// <summary>
        /// Contains the time how long the detect process has took
        /// </summary>
        private TimeSpan _scanTime;
        public TimeSpan ScanTime { get { return _scanTime; } set {  SetProperty(ref _scanTime, value); } }

        /// <summary>
        /// Contains the time how long the replacement process has took
        /// </summary>
        private TimeSpan _replaceTime;
        public TimeSpan ReplaceTime { get { return _replaceTime; } set { SetProperty(ref _replaceTime, value); } }

        /// <summary>
        /// Contains the total time how long the dedupe process has took
        /// (Includes detect and replacement)
        /// </summary>
        private TimeSpan _totalTime;
        public TimeSpan TotalTime { get { return _totalTime; } set { SetProperty(ref _totalTime, value); } }

        private string _currentScanSource;
        public string CurrentScanSource { get { return _currentScanSource; } set { SetProperty(ref _currentScanSource, value); } }

        /// <summary>
        /// The list properties raise a change notice only when the list itself is replaced, not
        /// when items are added to it.
        /// </summary>
        private List<string> _scannedSources = new List<string>();
        public List<string> ScannedSources { get { return _scannedSources; } set { SetProperty(ref _scannedSources, value); } }

        /// <summary>
        /// Contains key as the Main file of all replaced duplicates
        /// Value will be a list of all source files which has been replaced
        /// </summary>
        private Dictionary<string, List<string>> _replacedFiles = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> ReplacedFiles { get { return _replacedFiles; } set { SetProperty(ref _replacedFiles, value); } }

        /// <summary>
        /// Contains a list of Skipped files because of some kind of problems (e.g. not readable)
        /// </summary>
        private List<string> _skippedFiles = new List<string>();
        public List<string> SkippedFiles { get { return _skippedFiles; } set { SetProperty(ref _skippedFiles, value); } }

        /// <summary>
        /// Contains amount of already processed comparison items
        /// For scan progress indication
        /// </summary>
        private int _currentComparisonCount;
        /// <summary>
        /// An int, unlike the long counters above, so it is limited to int range.
        /// </summary>
        public int CurrentComparisonCount { get { return _currentComparisonCount; } set { SetProperty(ref _currentComparisonCount, value); } }

        /// <summary>
        /// Will hold the current filesize which is going to be in any comparison
        /// For scan progress indication
        /// </summary>
        private long _currentComparisonSize;
        public long CurrentComparisonSize { get { return _currentComparisonSize; } set { SetProperty(ref _currentComparisonSize, value); } }

        /// <summary>
        /// Derived and never notified on its own, e.g. 10 duplicates with 7 replacements leaves 3;
        /// views must refresh it when either input changes.
        /// </summary>
        public long NotAppliedReplacements { get { return this.TotalDuplicates - this.Replacements; } }

        private bool _isUndoAvailable = false;
        public bool IsUndoAvailable { get { return _isUndoAvailable; } set { SetProperty(ref _isUndoAvailable, value); } }

        private bool _safeScan = false;
        public bool SafeScan { get { return _safeScan; } set { SetProperty(ref _safeScan, value); } }
        #endregion

        #region Constructors
        public Analytics() : base()
        {
        }
        #endregion
    }
}
