using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Backup.View.Controls;
using Backup.View.Windows;
using DeviceNotificationService;
using Microsoft.Win32;
using IO = System.IO;

namespace Backup.View.Views
{
    /// <summary>
    /// Wizard page for where the archive goes. Ready hands on the serial number of the volume that holds the path
    /// and the path on that volume ("\folder\name.abbackup"), so the plan finds its archive under another drive
    /// letter too.
    /// </summary>
    public class SaveAs : UserControl
    {
        public delegate void SaveAsEventHandler(object sender, string serialNumber, string path);

        public event EventHandler NaviBack;
        public event SaveAsEventHandler Ready;

        private readonly TextBox _path = new TextBox();

        public SaveAs()
        {
            Language language = App.CurrentLanguage;
            var back = new EffectButton { Text = "<" };
            back.MouseDown += (sender, e) => { if (NaviBack != null) NaviBack(this, null); };
            var change = new EffectButton { Text = language.SaveAs_Change, ToolTip = language.TooltipBackupPlanSaveAsChangePath };
            change.MouseDown += ChangeHandler;
            var ready = new EffectButton { Text = language.SaveAs_Ready, HorizontalAlignment = HorizontalAlignment.Right };
            ready.MouseDown += ReadyHandler;

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(back);
            panel.Children.Add(new TextBlock { Text = language.SaveAs_Title1 + language.SaveAs_Title2, FontSize = 18, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(new TextBlock { Text = language.SaveAs_Path });
            panel.Children.Add(_path);
            panel.Children.Add(change);
            panel.Children.Add(ready);
            Content = panel;
        }

        public string Path
        {
            get { return _path.Text; }
            set { _path.Text = value; }
        }

        /// <summary>
        /// The name with every character that a file name can't hold replaced by "_".
        /// </summary>
        public static string EscapeFilename(string name)
        {
            return IO.Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_'));
        }

        private void ChangeHandler(object sender, MouseButtonEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "Obrotia Backup (*.abbackup)|*.abbackup", FileName = IO.Path.GetFileName(Path) };
            if (dialog.ShowDialog() == true) Path = dialog.FileName;
        }

        private void ReadyHandler(object sender, MouseButtonEventArgs e)
        {
            Language language = App.CurrentLanguage;
            string device = IO.Path.GetPathRoot(IO.Path.GetFullPath(Path)).TrimEnd('\\');
            LogicalDisk disk = Utils.GetDisks(true).FirstOrDefault(d => string.Equals(d.DeviceID, device, StringComparison.OrdinalIgnoreCase));
            if (disk == null)
            {
                MsgBox.Show(string.Format(language.SaveAs_NoDevice, device), language.SaveAs_ErrorTitle, MsgBox.Buttons.Ok, 0, 0);
                return;
            }
            if (!disk.HasVolumeSerialNumber)
            {
                MsgBox.Show(string.Format(language.SaveAs_NoSerial, device), language.SaveAs_ErrorTitle, MsgBox.Buttons.Ok, 0, 0);
                return;
            }
            if (!disk.IsNtfs())
            {
                MsgBox.Show(language.SaveAsAttentionText, language.GeneralAttention, MsgBox.Buttons.Ok, 0, 0);
            }
            if (Ready != null) Ready(this, disk.VolumeSerialNumber, IO.Path.GetFullPath(Path).Substring(device.Length));
        }
    }
}
