using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FenriTia.Events;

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

        #endregion Private Fields

        #region Public Constructors

        public FenriTiaControl()
        {
            InitializeComponent();

            _registryScanner = new AbScanner();
            _registryScanner.OnScannerProgress += ScanProgress;

            // Groups the scanner option check boxes so they can be handled together rather than
            // one by one.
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

        private void ScanProgress(ScanProgressEventArgs scanProgressEventArgs)
        {
            // Scan progress can arrive off the UI thread, and WPF controls may only be touched on
            // their dispatcher. BeginInvoke queues the update without blocking the scan.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                scannerProgressBar.Value = scanProgressEventArgs.Percentage;
                scanProgressLabel.Text = scanProgressEventArgs.Message;
            }));
        }

        #endregion Private Methods
    }
}
