/*
 * Turns a UserControl into a custom title bar for one window. Once MainWindow is assigned, the
 * control removes that window's own frame, shows the application name as the title, and its mouse
 * handlers minimize or close that window. Content placed inside the control in XAML goes into an
 * inner grid through Children. Three boolean properties show or collapse the close, minimize and
 * minimize/maximize boxes. MainWindow must be set before the minimize or close box is clicked,
 * because those handlers act on that window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WashAndGo.Forms
{
    /// <summary>
    /// Custom title bar for a window
    /// </summary>
    [System.Windows.Localizability(System.Windows.LocalizationCategory.Ignore)]
    [System.Windows.Markup.ContentProperty("Children")]
    public partial class CustomWindowStyle : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backs the ContentProperty attribute, so XAML child elements of this control land in
        /// m_grid's collection. Content serialization visibility makes a designer write out the
        /// items rather than the collection reference.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public System.Windows.Controls.UIElementCollection Children
        {
            get
            {
                return m_grid.Children;
            }
        }
        /// <summary>
        /// If the close box should be visible
        /// </summary>
        public bool HasCloseBox
        {
            get
            {
                // Only Collapsed counts as hidden, so a box made Hidden some other way still
                // reports true here.
                return (m_closeBox.Visibility != System.Windows.Visibility.Collapsed);
            }
            set
            {
                // True maps to Visible and false to Collapsed, so the getter returns what was last
                // set. The minimize and minimize/maximize properties below follow the same rule.
                if (value)
                {
                    m_closeBox.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_closeBox.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// If the minimize box should be visible
        /// </summary>
        public bool HasMinimizeBox
        {
            get
            {
                return (m_minBox.Visibility != System.Windows.Visibility.Collapsed);
            }
            set
            {
                if (value)
                {
                    m_minBox.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_minBox.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// If the minimize/maximize box should be visible
        /// </summary>
        public bool HasMinimizeMaximizeBox
        {
            get
            {
                return (m_minMaxBox.Visibility != System.Windows.Visibility.Collapsed);
            }
            set
            {
                if (value)
                {
                    m_minMaxBox.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_minMaxBox.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Read only by the title-bar double-click handler; this value is not applied to the
        /// window's own ResizeMode.
        /// </summary>
        private System.Windows.ResizeMode m_canResize = System.Windows.ResizeMode.CanResize;

        /// <summary>
        /// Whether double clicking on the title bar is handled
        /// </summary>
        public System.Windows.ResizeMode CanResize
        {
            get
            {
                return m_canResize;
            }
            set
            {
                m_canResize = value;
            }
        }

        /// <summary>
        /// The window this title bar belongs to
        /// </summary>
        public System.Windows.Window MainWindow
        {
            get
            {
                return m_mainWindow;
            }
            set
            {
                // The window can be attached only once, and a second assignment throws even with
                // the same window. A null first value is stored and then fails on the WindowStyle
                // line.
                if ((m_mainWindow != null))
                {
                    throw new System.Exception();
                }
                m_mainWindow = value;
                // WindowStyle.None removes the system title bar and border, so this control stands
                // in as the title bar.
                m_mainWindow.WindowStyle = System.Windows.WindowStyle.None;
                // Runs check each time the window is activated, in addition to the direct call
                // right after attaching.
                m_mainWindow.Activated += new System.EventHandler((object e, System.EventArgs o) => { check(); });

                // The title text comes from the application's information, not from Window.Title.
                this.m_title.Text = AbDefault.AbstractApplication.AppInformation.AppName;
                check();
            }
        }

        public CustomWindowStyle()
        {
            this.InitializeComponent();
        }

        #region Attachable Properties And Methods

        // the main window
        private System.Windows.Window m_mainWindow;

        private void check()
        {
        }



        //minimize the window
        private void MinimizeButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no window attached through MainWindow, this throws a NullReferenceException.
            m_mainWindow.WindowState = WindowState.Minimized;
        }


        //close the window
        private void CloseButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // Like minimizing, this needs MainWindow to be set first.
            this.m_mainWindow.Close();
        }

        private void m_minMaxBox_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }



        private void m_move_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moving the mouse calls check only while the left button is held down.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                check();
            }
        }

        private void m_move_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a ClickCount of exactly 2 counts, so a third rapid click is ignored. With
            // ResizeMode.NoResize the double click is not forwarded to the minimize/maximize
            // handler.
            if (e.ClickCount == 2 && this.m_canResize != System.Windows.ResizeMode.NoResize)
            {
                this.m_minMaxBox_MouseDown(sender, e);
            }
        }


        #endregion


    }
}
