using System.Windows;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    /// <summary>
    /// Called with the clicked button once a non-modal or in-window message box has closed.
    /// </summary>
    public delegate void ReadyFunc(MessageBoxResult result);
}
