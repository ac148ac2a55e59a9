/*
 * Window that runs a restore on a thread-pool worker and shows its progress. It is built either
 * with an explicit file list or with a BackupPart, whose incremental files are looked up from the
 * restorer's index once the window loads. A StatusHandler created on the worker reports Begin,
 * Update and Finnish, and those callbacks may arrive off the UI thread, so Value and Maximum pass
 * every read and write through Dispatcher.Invoke. On Finnish the window swaps Cancel for Close and
 * closes itself if a cancel was requested.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Backup.Api;
using Backup.View.Controls;
using Backup.View.Views;

namespace Backup.View.Windows
{
  /// <summary>
  /// Interaction logic for RestoreViewer.xaml
  /// </summary>
  public partial class RestoreViewer : Window
  {
    private Restorer m_restorer;
    private string m_restorePath;
    private StatusHandler m_statusHandler;
    private BackupPart m_backupPart;
    private bool m_withoutPath;

    private List<ApiFile> m_files = null;

    /// <summary>
    /// Can be read or set from any thread; the getter blocks until the dispatcher has read the bar.
    /// </summary>
    public double Value
    {
      get
      {
        double value = 0;
        Dispatcher.Invoke(new System.Threading.ThreadStart(
          () =>
          {
            value = m_progressBar.Value;
          }), null);
        return value;
      }
      set
      {
        Dispatcher.Invoke(new System.Threading.ThreadStart(
          () =>
          {
            m_progressBar.Value = value;
            // The percentage is truncated: value 2 of maximum 3 shows 66%.
            m_progressText.Text = String.Format("{0}%", (int)((value / m_progressBar.Maximum) * 100));
          }), null);
      }
    }

    public double Maximum
    {
      get
      {
        double value = 0;
        Dispatcher.Invoke(new System.Threading.ThreadStart(
          () =>
          {
            value = m_progressBar.Maximum;
          }), null);
        return value;
      }
      set
      {
        Dispatcher.Invoke(new System.Threading.ThreadStart(
          () =>
          {
            m_progressBar.Maximum = value;
          }), null);
      }
    }

    private bool m_canceled;

    /// <summary>
    /// Used when the caller supplies the files; restorePath and withoutPath reach RestoreAsync
    /// unchanged.
    /// </summary>
    public RestoreViewer(Restorer restorer, List<ApiFile> files,string restorePath = null, bool withoutPath = true)
    {
      this.Owner = Application.Current.MainWindow;
      InitializeComponent();
      m_files = files;
      m_restorer = restorer;
      m_restorePath = restorePath;

      Value = 0;
      Maximum = 1;

      m_withoutPath = withoutPath;
    }

    /// <summary>
    /// Used for a whole backup part. m_files stays null so the worker loads the part's incremental
    /// files, and RestoreAsync then receives false instead of withoutPath.
    /// </summary>
    public RestoreViewer(Restorer restorer, BackupPart backupPart, string restorePath = null, bool withoutPath = true)
    {
      this.Owner = Application.Current.MainWindow;
      InitializeComponent();
      m_backupPart = backupPart;
      m_restorer = restorer;
      m_restorePath = restorePath;

      Value = 0;
      Maximum = 1;

      m_withoutPath = withoutPath;
    }

    private void ShadowedWindow_Loaded(object sender, RoutedEventArgs e)
    {
      m_loader.Start();

      System.Threading.ThreadPool.QueueUserWorkItem(
        new System.Threading.WaitCallback(
          (c) =>
          {
            System.Threading.Thread.Sleep(500);

            // Status object
            m_statusHandler = new StatusHandler(TimeSpan.FromSeconds(1));
            m_statusHandler.Begin += m_statusHandler_Begin;
            m_statusHandler.Update += m_statusHandler_Update;
            m_statusHandler.Finnish += m_statusHandler_Finnish;
            if (m_canceled)
            {
              m_statusHandler.Canceling = true;
            }

            if (m_files == null)
            {
              m_files = m_restorer.Index.GetIncrementalFiles(m_backupPart);

              m_restorer.RestoreAsync(m_files, m_statusHandler, 3, m_restorePath, false);
            }
            else
            {
              m_restorer.RestoreAsync(m_files, m_statusHandler, 3, m_restorePath,m_withoutPath);
            }
          }));
    }

    /// <summary>
    /// Begin is handled exactly like an update.
    /// </summary>
    void m_statusHandler_Begin(StatusHandler sender, double value, double count)
    {
      m_statusHandler_Update(sender, value, count);
    }

    void m_statusHandler_Update(StatusHandler sender, double value, double count)
    {
      // Maximum is set first so the percentage in the Value setter divides by the new count; value
      // 5 with count 20 shows 25%.
      Maximum = count;
      Value = value;
    }
    
    void m_statusHandler_Finnish(StatusHandler sender, double value, double count)
    {
      m_statusHandler_Update(sender, value, count);

      // The Maximum and Value sets inside this delegate already run on the UI thread, where
      // Dispatcher.Invoke executes them directly.
      Dispatcher.Invoke(new System.Threading.ThreadStart(
        () =>
        {
          m_cancel.Visibility = Visibility.Collapsed;
          m_close.Visibility = Visibility.Visible;
          Titlebar.ShowCloseControl = true;
          Maximum = 1;
          Value = 1;
          m_info.Text = App.CurrentLanguage.RestoreViewer_Ready;

          // The note that leads to FailsViewer appears only when NotRestored has entries.
          if (m_restorer.NotRestored.Count != 0)
          {
            m_noteStackPanel.Visibility = Visibility.Visible;
          }

          m_loader.Stop();

          // After a cancel, the window resets the wait cursor set by the cancel button and closes
          // without waiting for the user.
          if (m_canceled)
          {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            Close();
          }
        }), null);

    }

    private void m_showFails_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var form = new FailsViewer(m_restorer.NotRestored);
      form.ShowDialog();
    }

    private void m_cancel_Click(object sender, RoutedEventArgs e)
    {
      m_canceled = true;
      // Cancel only raises a flag on the handler; the restore stops and Finnish closes the window
      // later. If pressed before the worker has created the handler, the worker raises the flag.
      var handler = m_statusHandler;
      if (handler != null)
      {
        handler.Canceling = true;
      }
      this.Cursor = System.Windows.Input.Cursors.Wait;
    }

    private void m_close_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
