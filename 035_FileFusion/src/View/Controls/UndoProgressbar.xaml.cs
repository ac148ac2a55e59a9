/*
 * User control that plays the "ProgressCompleted" storyboard, from the resources of the element
 * named control, when its inner progressbar reaches 100; it also declares an int Progress
 * dependency property defaulting to 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FileFusion.View.Controls
{
    /// <summary>
    /// Interaction logic for UndoProgressbar.xaml
    /// </summary>
    public partial class UndoProgressbar : UserControl
    {
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(int), typeof(UndoProgressbar), new PropertyMetadata(0));

        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public UndoProgressbar()
        {
            InitializeComponent();
            progressbar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ValueChanged);
        } 

        private void ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Exact comparison: the storyboard starts only on a change whose new value is exactly
            // 100.
            if(e.NewValue == 100D)
            {
                Storyboard sb = control.Resources["ProgressCompleted"] as Storyboard;
                sb.Begin();
            }
                
        }
    }
}
