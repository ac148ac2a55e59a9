/*
 * Holds the bindable settings of a reusable confirm dialog: a title, a description, a continue
 * command and a cancel command, their two button labels and the cancel visibility. Each property
 * is a plain wrapper over a registered dependency property, so values set in markup or by binding
 * go through the dependency property system. The control has no logic beyond these properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileFusion.View.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for OperationDialog.xaml
    /// </summary>
    public partial class OperationDialog : UserControl
    {
        public OperationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Title and description default to empty strings rather than null.
        /// </summary>
        public static readonly DependencyProperty DialogTitleProperty =
          DependencyProperty.Register("DialogTitle", typeof(string),
                typeof(OperationDialog),
                new PropertyMetadata(""));

        public static readonly DependencyProperty DialogDescriptionProperty =
                DependencyProperty.Register("DialogDescription", typeof(string),
                typeof(OperationDialog),
                new PropertyMetadata(""));

        /// <summary>
        /// Both commands default to null, so no command is attached until one is bound.
        /// </summary>
        public static readonly DependencyProperty ContinueCommandProperty =
                DependencyProperty.Register("ContinueCommand", typeof(ICommand),
                typeof(OperationDialog),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand),
                typeof(OperationDialog),
                new PropertyMetadata(null));

        /// <summary>
        /// The default label is read from the application resources once, when the static fields
        /// are first initialized for the type. Application.Current must exist by then, and a later
        /// change to that resource does not change the default. A missing or non-string resource
        /// makes the default null.
        /// </summary>
        public static readonly DependencyProperty OperationLabelProperty =
                DependencyProperty.Register("OperationLabel", typeof(string),
                typeof(OperationDialog),
                new PropertyMetadata(Application.Current.Resources["FileFusion.Actions.Continue"] as string));

        /// <summary>
        /// CancelVisibility defaults to Visible; it is a Visibility value, so markup can bind it
        /// straight to an element's Visibility.
        /// </summary>
        public static readonly DependencyProperty CancelVisibilityProperty =
                DependencyProperty.Register("CancelVisibility", typeof(Visibility),
                typeof(OperationDialog),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// This is the same one-time resource lookup as the continue label, using the cancel text
        /// key.
        /// </summary>
        public static readonly DependencyProperty CancelLabelProperty =
                DependencyProperty.Register("CancelLabel", typeof(string),
                typeof(OperationDialog),
                new PropertyMetadata(Application.Current.Resources["FileFusion.Actions.Cancel"] as string));

        public string OperationLabel
        {
            get { return (string)GetValue(OperationLabelProperty); }
            set { SetValue(OperationLabelProperty, value); }
        }

        public string CancelLabel
        {
            get { return (string)GetValue(CancelLabelProperty); }
            set { SetValue(CancelLabelProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public ICommand ContinueCommand
        {
            get { return (ICommand)GetValue(ContinueCommandProperty); }
            set { SetValue(ContinueCommandProperty, value); }
        }

        public Visibility CancelVisibility
        {
            get { return (Visibility)GetValue(CancelVisibilityProperty); }
            set { SetValue(CancelVisibilityProperty, value); }
        }

        public string DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); }
            set { SetValue(DialogTitleProperty, value); }
        }

        public string DialogDescription
        {
            get { return (string)GetValue(DialogDescriptionProperty); }
            set { SetValue(DialogDescriptionProperty, value); }
        }
    }
}
