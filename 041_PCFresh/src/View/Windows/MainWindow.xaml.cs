/*
 * Hosts the application shell. It owns the MainViewModel and listens for its ViewChanged event. On
 * each event it builds a fresh page for the requested View, shows it through PageSwitcher and
 * copies the page's title to the view model and title bar. A fullscreen flag passed with each
 * change animates the side menu's width between zero and its closed size, but only when the flag
 * differs from the current state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Artefact.Animation;
using PCFresh.Properties;
using PCFresh.View.Controls;
using PCFresh.View.Controls.Menu;
using PCFresh.View.Controls.Titlebar;
using PCFresh.View.Views;
using PCFresh.ViewModel.ViewModels;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.MessageBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using TextBlock = System.Windows.Controls.TextBlock;
using TelriTec.Models.Hardware;

namespace PCFresh.View.Windows
{
    using View = PCFresh.ViewModel.ViewModels.View;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        /// <summary>
        /// Created in the constructor and set as DataContext, so pages reach it through
        /// MainWindow.DataContext when they request navigation.
        /// </summary>
        private MainViewModel mainViewModel;

        /// <summary>
        /// Starts true to match the menu width of zero set in the constructor, so the first
        /// non-fullscreen change animates the menu open.
        /// </summary>
        private bool _fullscreenEnabled = true;

        #endregion

        public MainWindow()
        {
            this.InitializeComponent();
            this.Menu.Width = 0;
            this.mainViewModel = new MainViewModel();
            this.DataContext = this.mainViewModel;
            // The handler is attached before Init so a view change raised during initialization
            // still reaches it.
            this.mainViewModel.ViewChanged += this.MainViewModel_ViewChanged;

            var fullscreenDescriptor =
                DependencyPropertyDescriptor.FromProperty(
                    CustomSideMenu.IsForceOpenProperty,
                    typeof(CustomSideMenu));

            this.mainViewModel.Init();
        }

        #region Methods

        private void MainViewModel_ViewChanged(View view, bool fullscreen, Object parameter)
        {
            // Animating only on a change of mode avoids restarting the width animation on each
            // navigation between pages of the same mode.
            if (this._fullscreenEnabled != fullscreen)
            {
                this.ApplyMainView(fullscreen);
                this._fullscreenEnabled = fullscreen;
            }

            this.Menu.SelectMenuItem(view);
            // Each handled case builds a new page instance; earlier pages are not reused.
            PageBase target = null;

            switch (view)
            {
                case View.Dashboard:
                    target = new DashboardView();
                    break;

                case View.Services:
                    target = new ServiceView();
                    break;

                case View.Autorun:
                    target = new AutorunView();
                    break;

                case View.Performance:
                    target = new PerformanceView();
                    break;

                case View.PowerNow:
                    target = new PowerNowView();
                    break;

                case View.MiniTools:
                    target = new MiniToolsView();
                    break;

                case View.Adjustments:
                    target = new AdjustmentsView();
                    break;

                case View.Settings:
                    target = new SettingsView();
                    // Settings is the one page whose DataContext is assigned here, to the
                    // SettingsViewModel held by the main view model.
                    target.DataContext = (this.DataContext as MainViewModel).SettingsViewModel;
                    break;

                case View.Backup:
                    target = new BackupView();
                    break;

                case View.SystemInformation:
                    target = new SystemInformationView();
                    break;

                case View.OpenWithList:
                    target = new OpenWithListView();
                    break;

                case View.MemoryOptimization:
                    target = new MemoryOptimizationView();
                    break;

                case View.DiskspaceConsumption:
                    target = new DiskSpaceConsumptionView();
                    break;

                case View.Assistant:
                    target = new AssistantView();
                    break;

                case View.AutorunCreate:
                    // Both AutorunCreate and SetLoginInformation open an AutorunBackView.
                    target = new AutorunBackView();
                    break;

                case View.SetLoginInformation:
                    target = new AutorunBackView();
                    break;
                    
                case View.ErrorPage:
                    target = new ErrorPageView();
                    break;

                case View.SMARTdata:
                    // The navigation parameter is handed to the page as a DiskDrive; a value of
                    // any other type arrives as null.
                    target = new SMARTDataView(parameter as DiskDrive);
                    break;

                case View.ExplorerEditor:
                    target = new ExplorerNavigationEditorView();
                    break;

                case View.Manual:
                    target = new Manual();
                    break;
            }

            // only OUR view is able to chance title & titlebar
            this.mainViewModel.Title = target.Title;
            this.titlebar.changeTitle(target.Title);
            this.PageSwitcher.ShowPage(target);
        }

        private void ApplyMainView(bool fullScreen)
        {
            // The 200 ms animation length written as 0.2.
            var duration = 200 / 1000.0;

            if (fullScreen)
            {
                // Fullscreen collapses the menu to width 0 with a circular ease-out; leaving
                // fullscreen grows it back to ClosedMenuSize with a circular ease-in.
                ArtefactAnimator.AddEase(
                    this.Menu,
                    "width",
                    0,
                    duration,
                    AnimationTransitions.CircEaseOut,
                    0);
            }
            else
            {
                ArtefactAnimator.AddEase(
                    this.Menu,
                    "width",
                    this.Menu.ClosedMenuSize,
                    duration,
                    AnimationTransitions.CircEaseIn,
                    0);
            }
        }

        #endregion
    }
}
