/*
 * A reusable progress panel that exposes a progress value, two count strings and a cancel command
 * as WPF dependency properties, so a parent view can bind them in XAML. Each CLR property is a
 * thin wrapper over the property system through GetValue and SetValue. The class also raises
 * PropertyChanged through OnPropertyChanged for any member that calls it.
 */
using GreetingCardMaker.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GreetingCardMaker.View.Controls
{
    /// <summary>
    /// Interaction logic for CustomProgressBox.xaml
    /// </summary>
    public partial class CustomProgressBox : UserControl, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; when no handler is attached, the
        /// null-conditional call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)

        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        public CustomProgressBox()
        {
            // Loads the control's XAML; named elements exist only after this call.
            InitializeComponent();           
        }

        /// <summary>
        /// The registered name must match the CLR wrapper, because bindings resolve by that name;
        /// the default is null until a command is bound.
        /// </summary>
        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(CustomProgressBox), new PropertyMetadata(null));

        /// <summary>
        /// The default is written as 0.0 because the registration requires a double; a plain int 0
        /// would fail the type check.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register("ProgressValue", typeof(double), typeof(CustomProgressBox), new PropertyMetadata(0.0));

        /// <summary>
        /// Both count strings default to null, so they show nothing until they are set or bound.
        /// </summary>
        public static readonly DependencyProperty TotalCountTextProperty =
            DependencyProperty.Register("TotalCountText", typeof(string), typeof(CustomProgressBox), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentCountTextProperty =
            DependencyProperty.Register("CurrentCountText", typeof(string), typeof(CustomProgressBox), new PropertyMetadata(null));


        /// <summary>
        /// Keep these wrappers limited to GetValue and SetValue, because bindings and styles write
        /// through the property system and bypass any extra logic placed here.
        /// </summary>
        public double ProgressValue
        {
            get { return (double)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public string TotalCountText
        {
            get { return (string)GetValue(TotalCountTextProperty); }
            set { SetValue(TotalCountTextProperty, value); }
        }

        public string CurrentCountText
        {
            get { return (string)GetValue(CurrentCountTextProperty); }
            set { SetValue(CurrentCountTextProperty, value); }
        }
       
        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }
    }
}
