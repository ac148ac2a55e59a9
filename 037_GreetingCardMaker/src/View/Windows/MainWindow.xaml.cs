/*
 * Main application window that hosts the start screen view and exposes its settings and
 * open-project actions as commands. The constructor makes sure the default working directory
 * exists and records it in C.ProgramDefaultDirectory. It then deletes every file directly inside
 * that directory, so files left there by earlier runs do not survive a restart. Finally it decides
 * whether to show a help popup through IsPopupOpen, which a five-second timer, focus loss or
 * deactivation turns off.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using AbCommons.Commands;
using AbDefault;
using GreetingCardMaker.Utils;
using GreetingCardMaker.View.Views;
using GreetingCardMaker.ViewModel.ViewModels;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace GreetingCardMaker.View.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        private readonly StartupWindowView _startupWindowView;
        private bool _isPopupOpen;
        private RelayCommand _showSettingsCommand;
        private RelayCommand _openProjectCommand;
        private DispatcherTimer timer;
        /// <summary>
        /// Set to the latest constructed MainWindow; StartupWindowView.ShowSettings uses it as the
        /// owner of the settings window.
        /// </summary>
        public static MainWindow handle { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public MainWindow()
        {

            InitializeComponent();
            handle = this;

            DataContext = new StartupWindowViewModel();
            _startupWindowView = new StartupWindowView();
            MainDockPanel.Children.Add(_startupWindowView);

            C.i = 0;


            try
            {
                // NotificationWindow writes its .eml file into this same fixed folder.
                string defaultDir = @"C:\HappyCard";
                if (!Directory.Exists(defaultDir))
                {
                    Directory.CreateDirectory(defaultDir);
                }
                C.ProgramDefaultDirectory = defaultDir;
            }
            catch (Exception e)
            {
                // The failure is logged and construction continues, and in that case
                // ProgramDefaultDirectory is not assigned here.
                AbstractApplication.Log.Error("An error was occured during creating the main window constructor " + e);
            }
            // Delete the defaults in the beginning
            try
            {
                DirectoryInfo myDir = new DirectoryInfo(C.ProgramDefaultDirectory);
                // GetFiles lists only top-level files, so subdirectories and their contents stay
                // in place; a file that can't be deleted ends the loop, the remaining files are
                // kept, and the error is logged.
                FileInfo[] worklist = myDir.GetFiles();
                foreach (var item in worklist)
                {
                    item.Delete();
                }

            }
            catch (Exception ex)
            {
                AbstractApplication.Log.Error("error during cleaning the Default Dir on startup" + ex);
            }

            if (C.ShowHelpPopups())
            {
                IsPopupOpen = true;
                StartTimer();
            }
            else
            {
                IsPopupOpen = false;
            }
        }

        private void StartTimer()
        {
            // One-shot: the Tick handler stops the timer, so the popup closes once, after about
            // five seconds.
            this.timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += timer_Elapsed;
            timer.Start();
        }

        void timer_Elapsed(object sender, EventArgs e)
        {
            this.timer.Stop();
            IsPopupOpen = false;
        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus or deactivating the window hides the popup before the timer fires.
            IsPopupOpen = false;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            IsPopupOpen = false;
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                // The change notification is raised on every assignment, even when the value stays
                // the same.
                _isPopupOpen = value;
                OnPropertyChanged("IsPopupOpen");
            }
        }

        public ICommand ShowSettingsCommand
        {
            get
            {
                // Created lazily on first read and cached, so bindings that read the property
                // again get the same command instance.
                if (_showSettingsCommand == null)
                {
                    _showSettingsCommand = new RelayCommand(o => { _startupWindowView.ShowSettings(); });
                }
                return _showSettingsCommand;
            }
        }

        public ICommand OpenProjectCommand
        {
            get
            {
                if (_openProjectCommand == null)
                {
                    _openProjectCommand = new RelayCommand(o => { _startupWindowView.OpenProject(); });
                }

                return _openProjectCommand;
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
