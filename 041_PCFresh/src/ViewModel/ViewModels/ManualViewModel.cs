/*
 * Opens the bundled manual in the selected language. OpenManual opens the Manual\Deutsch or
 * Manual\English folder under the application's base directory, and ShowManualAutomatically opens
 * the PDF inside that folder. Both hand the path to Process.Start and then log it.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using System;
using System.Diagnostics;
using System.Windows.Input;
using static AbDefault.AbstractApplication;

namespace PCFresh.ViewModel.ViewModels
{
    public class ManualViewModel : BaseViewModel
    {
        public ICommand OpenManualCommand { get; set; }

        public ManualViewModel()
        {
            OpenManualCommand = new RelayCommand(OpenManual);
        }

        private void OpenManual(object param)
        {
            // Any language other than German falls back to the English manual.
            if (Language.IsGermanSelected)
            {
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"Manual\Deutsch");
                Log.Info("Open Explorer - " + AppDomain.CurrentDomain.BaseDirectory + @"Manual\Deutsch");
            }
            else
            {
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"Manual\English");
                Log.Info("Open Explorer - " + AppDomain.CurrentDomain.BaseDirectory + @"Manual\English");
            }
        }

        /// <summary>
        /// Public so it can be called without the command. It opens the PDF file itself rather than
        /// the folder.
        /// </summary>
        public void ShowManualAutomatically()
        {
            if (Language.IsGermanSelected)
            {
                Process.Start($"{AppDomain.CurrentDomain.BaseDirectory}{@"Manual\Deutsch\Handbuch.pdf"}");
                Log.Info("Load Manual from " + AppDomain.CurrentDomain.BaseDirectory + @"Manual\Deutsch\Handbuch.pdf");
            }
            else
            {
                Process.Start($"{AppDomain.CurrentDomain.BaseDirectory}{@"Manual\English\Manual.pdf"}");
                Log.Info("Load Manual from " + AppDomain.CurrentDomain.BaseDirectory + @"Manual\English\Manual.pdf");
            }
        }
    }
}
