using System.Windows;

namespace SyncManager.View.Controls
{
    /// <summary>
    /// A check box whose state the view sets through IsSelected.
    /// </summary>
    public partial class CheckboxControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(CheckboxControl));

        public CheckboxControl()
        {
            InitializeComponent();
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
