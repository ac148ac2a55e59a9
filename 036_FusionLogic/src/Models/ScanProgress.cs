/*
 * Turns a current count into a whole percentage of MAX_Value.
 */
using System;

namespace FusionLogic.Models
{
    public class ScanProgress
    {
        private int _currentValue;

        public int MAX_Value { get; set; }
        /// <summary>
        /// Only this setter recomputes Progress, so set MAX_Value first; a MAX_Value of 4 and a
        /// CurrentValue of 1 give 25.
        /// </summary>
        public int CurrentValue { get { return _currentValue; } set { _currentValue = value; Progress = CalculateProgress(); } }
        public int Progress { get; set; }

        private int CalculateProgress()
        {
            if (MAX_Value == 0)
            {
                return 0;
            }
            return (int)Math.Floor(100 / (decimal)MAX_Value * _currentValue);
        }
    }
}
