/*
 * Lets the user choose which registry scanners run, starts the scan and shows its progress. The
 * first click initializes the AbScanner with a blacklist file path in the user's application-data
 * folder. Every click then maps each check box to the scanners of the matching type and starts
 * ScanRegistry on a background thread. Progress events from the scan are marshalled back to the UI
 * thread through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FenriTia.Events;
using FenriTia.Scanner;

namespace FenriTia.View.Control
{
    /// <summary>
    /// Interaction logic for FenriTiaControl.xaml
    /// </summary>
    public partial class FenriTiaControl : UserControl
    {
        #region Private Fields

        private readonly AbScanner _registryScanner;
        private readonly List<CheckBox> _shouldExecuteCheckBoxes;

        // The scanners that the check boxes name, in the boxes' order.
        private static readonly Type[] CheckBoxScanners = { typeof(SoftwarePathScanner), typeof(FontsScanner), typeof(SystemSoftwareScanner), typeof(SharedDllScanner) };

        #endregion Private Fields

        #region Public Constructors

        public FenriTiaControl()
        {
            InitializeComponent();

            _registryScanner = new AbScanner();
            _registryScanner.OnScannerProgress += ScanProgress;

            _shouldExecuteCheckBoxes = new List<CheckBox>
                {
                    scannerAppPathCheckBox,
                    scannerFontsKeyCheckBox,
                    scannerSystWControlCheckBox,
                    scannerSharedDllCheckBox
                };
        }

        #endregion Public Constructors

        #region Private Methods

        private void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            if (_registryScanner.Scanners == null)
            {
                _registryScanner.Init(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenriTiaBlacklist.txt"));
            }
            // Scanners are matched by exact runtime type, so subclasses are not affected, and an
            // unset IsChecked counts as unchecked. The two lists must stay the same length, or
            // indexing CheckBoxScanners[i] throws.
            for (int i = 0; i < _shouldExecuteCheckBoxes.Count; i++)
            {
                foreach (var scanner in _registryScanner.Scanners.Where(s => s.GetType() == CheckBoxScanners[i]))
                {
                    scanner.ShouldExecute = _shouldExecuteCheckBoxes[i].IsChecked == true;
                }
            }
            // A background thread keeps the UI responsive and does not hold the process open on
            // exit. A second click while a scan is running starts another thread.
            new Thread(_registryScanner.ScanRegistry) { IsBackground = true }.Start();
        }

        private void ScanProgress(ScanProgressEventArgs scanProgressEventArgs)
        {
            Dispatcher.BeginInvoke((Action) (() =>
            {
                scannerProgressBar.Value = scanProgressEventArgs.Percentage;
                scanProgressLabel.Text = scanProgressEventArgs.Message;
            }));
        }

        #endregion Private Methods
    }
}
