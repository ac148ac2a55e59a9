/*
 * A PageBase page that asks its ManualViewModel to show the manual each time the page fires
 * Loaded.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;

namespace PCFresh.View.Views
{
    public partial class Manual : PageBase
    {
        public Manual() : base()
        {
            InitializeComponent();
            Loaded += OpenManualAutomatically;
        }

        /// <summary>
        /// Casts DataContext directly, so the page's DataContext must be a ManualViewModel by the
        /// time Loaded fires.
        /// </summary>
        private void OpenManualAutomatically(object sender, RoutedEventArgs e)
        {
            ((ManualViewModel)DataContext).ShowManualAutomatically();
        }
    }
}
