/*
 * Shows the first validation error of a bound list as text. The ValidationErrors dependency
 * property receives the list, its change callback derives ErrorMessage from the list's first
 * entry, and ErrorMessage reports its changes through INotifyPropertyChanged so the control's
 * markup can bind to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Adorner
{
    /// <summary>
    /// Interaction logic for ErrormarkControl.xaml
    /// </summary>
    public partial class ErrormarkControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The default is null and the callback does not run for a default value, so ErrorMessage
        /// stays null, not empty, until a list is first set.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorsProperty =
               DependencyProperty.Register("ValidationErrors", typeof(IList),
               typeof(ErrormarkControl), new PropertyMetadata(null, PropertyChangedCallback));

        private string _errorMessage;

        public ErrormarkControl()
        {
            // In the designer InitializeComponent is skipped, so the control shows without its
            // markup there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            InitializeComponent();
        }

        public IList ValidationErrors
        {
            get { return (IList)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Skipping equal values keeps PropertyChanged from firing when a new error list
                // has the same first message.
                if (value == _errorMessage)
                    return;

                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Sets the ErrorMessage to the content of the first
        /// validation error, or to an empty text if there is none
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ErrormarkControl errorMark = dependencyObject as ErrormarkControl;
            if (errorMark == null)
                return;

            if (dependencyPropertyChangedEventArgs.Property.Name == "ValidationErrors")
            {
                // The property is declared as IList but must also be an IList<ValidationError>;
                // any other list, like null or an empty one, gives an empty message.
                var errorCollection = dependencyPropertyChangedEventArgs.NewValue as IList<ValidationError>;
                if (errorCollection == null || errorCollection.Count == 0)
                {
                    errorMark.ErrorMessage = "";
                    return;
                }
                // Only index 0 is shown, so for errors "A" and "B" the message is "A";
                // ErrorContent must be non-null for ToString.
                errorMark.ErrorMessage = errorCollection[0].ErrorContent.ToString();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// calls every subscriber in PropertyChangedEvent Method
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members
    }
}
