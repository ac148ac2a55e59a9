using PCFresh.ViewModel.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PCFresh.View.Controls.Menu
{
    /// <summary>
    /// The Toggle button for the sidemenus.
    /// </summary>
    public class MenuToggleButton : ToggleButton
    {
        #region Properties
        /// <summary>
        /// Content of the label.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MenuToggleButton));

        /// <summary>
        /// Image that is used in the menu button.
        /// </summary>
        public static DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(MenuToggleButton));

        /// <summary>
        /// Dock position in the menu.
        /// </summary>
        public static DependencyProperty DockProperty = DependencyProperty.Register("Dock", typeof(Dock), typeof(MenuToggleButton));

        /// <summary>
        /// Disable togglefunction.
        /// </summary>
        public static readonly DependencyProperty ToggleDisabledProperty = DependencyProperty.Register("ToggleDisabled", typeof(bool), typeof(MenuToggleButton));

        /// <summary>
        /// Command that is exectuted if the button is clicked.
        /// </summary>
        public static DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(MenuToggleButton));

        /// <summary>
        /// Indicates if the menu is opend or not.
        /// </summary>
        public static DependencyProperty ExtendedProperty = DependencyProperty.Register("Extended", typeof(bool), typeof(MenuToggleButton));

        ///<summary> View that can be seen if the button gets activated. </summary>
        public static DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(PCFresh.ViewModel.ViewModels.View?), typeof(MenuToggleButton));
        #endregion

        #region Contructor
        /// <summary>
        /// The toggle logic below blocks unchecking, so a checked menu button stays checked until
        /// another button or SelectMenuItem clears it.
        /// </summary>
        public MenuToggleButton()
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Links the button to its default style, so the template is picked up from the theme
        /// resources for this type.
        /// </summary>
        static MenuToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuToggleButton),
                new FrameworkPropertyMetadata(typeof(MenuToggleButton)));
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public PCFresh.ViewModel.ViewModels.View? View
        {
            get
            {
                return (PCFresh.ViewModel.ViewModels.View?)GetValue(ViewProperty);
            }
            set
            {
                SetValue(ViewProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        public bool Extended
        {
            get
            {
                return (bool)GetValue(ExtendedProperty);
            }
            set
            {
                SetValue(ExtendedProperty, value);
                
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        [Browsable(true), Category("MenuToggleButton")]
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        [Browsable(true), Category("MenuToggleButton")]
        public ImageSource Image
        {
            get
            {
                return (ImageSource)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        [Browsable(true), Category("MenuToggleButton")]
        public Dock Dock
        {
            get
            {
                return (Dock)GetValue(DockProperty);
            }
            set
            {
                SetValue(DockProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        [Browsable(true), Category("MenuToggleButton")]
        public ICommand ClickCommand
        {
            get
            {
                return (ICommand)GetValue(ClickCommandProperty);
            }
            set
            {
                SetValue(ClickCommandProperty, value);
            }
        }

        /// <summary>
        /// Getter und Setter
        /// </summary>
        [Browsable(true), Category("MenuToggleButton")]
        public bool ToggleDisabled
        {
            get
            {
                return (bool)GetValue(ToggleDisabledProperty);
            }
            set
            {
                SetValue(ToggleDisabledProperty, value);
            }
        }

        /// <summary>
        /// Deactivates the toggle function in this button.
        /// </summary>
        protected override void OnToggle()
        {
            // Toggling only moves from unchecked to checked. A checked or indeterminate button
            // does not toggle, and with ToggleDisabled set it never toggles at all.
            if(!ToggleDisabled)
            {
                if(IsChecked != null)
                {
                    if (!(bool)IsChecked)
                    {
                        base.OnToggle();
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the button click if the button is active.
        /// </summary>
        protected override void OnClick()
        {
            // A click on a button that is already checked, or whose IsChecked is null, is
            // swallowed. No Click event is raised, so the menu handler and the ClickCommand do not
            // run again for the active button.
            if (IsChecked != null)
            {
                if (!(bool)IsChecked)
                {
                    base.OnClick();
                }
                
            }
        }
        #endregion
    }
}
