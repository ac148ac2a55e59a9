/*
 * Page code-behind that passes mouse-wheel scrolling from its category panel up to the panel's
 * parent, filters text input to digits, and keeps a password box and its confirmation box in step
 * with AdjustmentsViewModel. Both boxes are filled from PasswordValue on load, and every change
 * compares them, colors them and writes the result back.
 */
using System;
using PCFresh.ViewModel.ViewModels;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Interaction logic for AdjustmentsView.xaml
    /// </summary>
    public partial class AdjustmentsView : PageBase
    {
        public AdjustmentsView()
        {
            this.InitializeComponent();
            this.Loaded += AdjustmentsView_Loaded;

            // Marking the wheel event handled and re-raising a copy on the StackPanel's parent
            // lets the enclosing element scroll; events already handled elsewhere are left alone.
            this.CategoryContainer.PreviewMouseWheel += (sender, e) =>
            {
                if (!e.Handled)
                {
                    e.Handled = true;
                    var eventArgForScollViewer = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = MouseWheelEvent,
                        Source = sender,
                    };
                    var parent = ((StackPanel) sender).Parent as UIElement;
                    parent?.RaiseEvent(eventArgForScollViewer);
                }
            };
        }

        void AdjustmentsView_Loaded(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be data-bound, so both boxes are seeded by hand from the
            // view model.
            this.pb1.Password = ((AdjustmentsViewModel)DataContext).PasswordValue;
            this.pb2.Password = ((AdjustmentsViewModel)DataContext).PasswordValue;
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Typing "7" passes; typing "a" matches the pattern, sets Handled and the character is
            // dropped.
            e.Handled = regex.IsMatch(e.Text);
        }
         private void PasswordChanged(object sender, RoutedEventArgs e)
        {
             // Check for empty fields
            if (String.IsNullOrWhiteSpace(this.pb2.Password))
            {
                ((AdjustmentsViewModel)DataContext).IsPasswordValid = false;
                // Only the second box is tested here, and an empty one returns before the colors
                // or PasswordValue change.
                return;
            }
            
            // Check if the password fits together
            if(pb1.Password.Equals(pb2.Password)) 
            {
                pb1.Background = new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Green_60"));
                pb2.Background = new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Green_60"));
                ((AdjustmentsViewModel)DataContext).IsPasswordValid = true;
            }
            else
            {
                // After a mismatch the first box's text is still stored in PasswordValue below,
                // with IsPasswordValid left false.
                pb1.Background = new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Red_60"));
                pb2.Background = new SolidColorBrush((Color)Application.Current.FindResource("PCFresh_Red_60"));
                ((AdjustmentsViewModel)DataContext).IsPasswordValid = false;
            }

            ((AdjustmentsViewModel)DataContext).PasswordValue = pb1.Password;
        }
    }
}
