/*
 * Settings window whose view model is built from AbstractApplication's static information,
 * settings, log and language. It records itself in the static isopen flag and Handle, so
 * StartupWindowView.ShowSettings can reuse an open instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using AbDefault;
using AbDefault.ViewModel.ViewModels.Settings;
using GreetingCardMaker.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GreetingCardMaker.View.Windows
{
    /// <summary>
    ///     Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow
    {
        /// <summary>
        /// True from construction until the Closed event; Handle is not cleared on close.
        /// </summary>
        public static bool isopen;
        public static SettingsWindow Handle { get; set; }

        public SettingsWindow()
        {
            InitializeComponent();
            DataContext = new SettingsViewModelBase(AbstractApplication.AppInformation, AbstractApplication.Settings, AbstractApplication.Log, AbstractApplication.Language, null);
            isopen = true;
            Handle = this;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            isopen = false;
        }
    }
}
