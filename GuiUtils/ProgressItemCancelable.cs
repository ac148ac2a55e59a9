using System;
using System.Collections.Generic;

namespace GuiUtils
{
    /// <summary>
    /// A running task that can be cancelled; CancelAll cancels every one that exists.
    /// </summary>
    public class ProgressItemCancelable
    {
        private static readonly List<ProgressItemCancelable> Items = new List<ProgressItemCancelable>();

        public ProgressItemCancelable()
        {
            lock (Items)
            {
                Items.Add(this);
            }
        }

        public event EventHandler Canceled;

        public static void CancelAll()
        {
            ProgressItemCancelable[] items;
            lock (Items)
            {
                items = Items.ToArray();
                Items.Clear();
            }
            foreach (ProgressItemCancelable item in items)
            {
                item.Canceled?.Invoke(item, EventArgs.Empty);
            }
        }
    }
}
