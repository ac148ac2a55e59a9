using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace UpdateYeti.Utils
{
    /// <summary>
    /// An observable collection that may be changed from any thread: each change runs on the thread that created
    /// it (the user interface's), so bound lists see it there.
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        protected override void InsertItem(int index, T item)
        {
            Run(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            Run(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            Run(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            Run(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            Run(() => base.ClearItems());
        }

        private void Run(Action change)
        {
            if (_dispatcher.CheckAccess()) change();
            else _dispatcher.Invoke(change);
        }
    }
}
