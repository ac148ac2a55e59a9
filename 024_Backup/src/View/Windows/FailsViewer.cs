using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Windows
{
    /// <summary>
    /// Lists the files that could not be handled, each with its error.
    /// </summary>
    public class FailsViewer : Window
    {
        public FailsViewer(List<KeyValuePair<string, Exception>> fails)
        {
            Title = App.CurrentLanguage.Fails_Title;
            Width = 600;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current.MainWindow;
            Content = new ListBox
            {
                Margin = new Thickness(10),
                ItemsSource = fails.Select(fail => string.Format("{0}: {1}", fail.Key, fail.Value.Message)).ToList()
            };
        }
    }
}
