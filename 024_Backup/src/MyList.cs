using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Backup
{
    /// <summary>
    /// The job list: it tells the overview when jobs are added or removed.
    /// </summary>
    public class MyList<T> : ObservableCollection<T>
    {
        public MyList()
        {
        }

        public MyList(IEnumerable<T> items) : base(items)
        {
        }
    }
}
