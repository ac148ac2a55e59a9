/*
 * Makes a RadioButton menu entry that checks itself when its ActiveView value equals its own
 * SelectView key, so several entries bound to one ActiveView act as a single selection. It also
 * holds a title, an icon, an integer label and two brushes as dependency properties. The change
 * callbacks for those properties are empty, so they only store values for bindings and styles to
 * read. The only logic is in ActiveViewCallback, which sets IsChecked from the two strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelroRix.View.Controls
{
    /// <summary>
    ///     Interaction logic for MainViewMenuItem.xaml
    /// </summary>
    public partial class MainViewMenuItem : RadioButton, INotifyPropertyChanged
    {
        /// <summary>
        /// Loads the XAML markup for the control. The dependency properties below are static, so
        /// they are already registered before any instance runs this.
        /// </summary>
        public MainViewMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers Title as a string property. Its callback is empty, so setting Title only
        /// stores the value.
        /// </summary>
        public static DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MainViewMenuItem),
                new UIPropertyMetadata(TitleCallback));

        private static void TitleCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// ActiveView holds the key of the view currently shown. Every change to it runs
        /// ActiveViewCallback, which compares it with this item's SelectView.
        /// </summary>
        public static DependencyProperty ActiveViewProperty =
            DependencyProperty.Register("ActiveView", typeof(string), typeof(MainViewMenuItem),
                new UIPropertyMetadata(ActiveViewCallback));

        /// <summary>
        /// WPF runs this only when ActiveView actually changes. It sets IsChecked to the result of
        /// an ordinal, case-sensitive string comparison. For example, with SelectView "Library",
        /// ActiveView changing to "Library" checks the item, and a change to "Settings" unchecks
        /// it. Two nulls also compare equal, so the item is checked then.
        /// </summary>
        private static void ActiveViewCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value is typed string, so the cast only yields null when ActiveView is cleared.
            var activeView = e.NewValue as string;
            (d as MainViewMenuItem).IsChecked = (d as MainViewMenuItem).SelectView == activeView;
        }

        [Browsable(true)]
        [Category("Common")]
        public string ActiveView
        {
            get => (string) GetValue(ActiveViewProperty);
            set => SetValue(ActiveViewProperty, value);
        }

        /// <summary>
        /// SelectView is the key this item stands for. Its callback is empty, so changing
        /// SelectView alone leaves IsChecked as it is until ActiveView next changes.
        /// </summary>
        public static DependencyProperty SelectViewProperty =
            DependencyProperty.Register("SelectView", typeof(string), typeof(MainViewMenuItem),
                new UIPropertyMetadata(SelectViewCallback));

        private static void SelectViewCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public string SelectView
        {
            get => (string) GetValue(SelectViewProperty);
            set => SetValue(SelectViewProperty, value);
        }

        public static DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(MainViewMenuItem),
                new UIPropertyMetadata(IconCallback));

        private static void IconCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public ImageSource Icon
        {
            get => (ImageSource) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// LabelContent is typed as int, so it only accepts integers; bindings must supply numbers,
        /// not text.
        /// </summary>
        public static DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(int), typeof(MainViewMenuItem),
                new UIPropertyMetadata(LabelContentCallback));

        private static void LabelContentCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public int LabelContent
        {
            get => (int) GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }

        public static DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Brush), typeof(MainViewMenuItem),
                new UIPropertyMetadata(ColorCallback));

        private static void ColorCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get => (Brush) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// MouseOverColor is a second brush, kept apart from Color. Its callback is empty, so it
        /// only stores the brush for styles to use.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(MainViewMenuItem),
                new UIPropertyMetadata(MouseOverColorCallback));

        private static void MouseOverColorCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush MouseOverColor
        {
            get => (Brush) GetValue(MouseOverColorProperty);
            set => SetValue(MouseOverColorProperty, value);
        }

        /// <summary>
        /// This event is separate from dependency property notifications, and SetValue in the
        /// wrappers above does not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no name is
        /// passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
