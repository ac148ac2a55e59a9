using System;

namespace FenriTia.Events
{
    public class ScanProgressEventArgs
    {
        public string Message { get; set; }
        public Exception Exception { get; set; }
        /// <summary>
        /// FenriTiaControl assigns this directly to the progress bar value.
        /// </summary>
        public int Percentage { get; set; }
        public int CurrentStep { get; set; }
        public int OverallSteps { get; set; }
    }
}
