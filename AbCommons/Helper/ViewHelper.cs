using System;
using System.Windows;

namespace AbCommons.Helper
{
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the application's GUI thread and waits for it.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
