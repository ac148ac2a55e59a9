using System.Collections.Generic;

namespace ChuckCore.Model.Patterns
{
    /// <summary>Orders groups by ExecutionOrderIndex, the order in which they run.</summary>
    public class CGroupComparer : IComparer<CGroup>
    {
        public int Compare(CGroup x, CGroup y)
        {
            return x.ExecutionOrderIndex.CompareTo(y.ExecutionOrderIndex);
        }
    }
}
