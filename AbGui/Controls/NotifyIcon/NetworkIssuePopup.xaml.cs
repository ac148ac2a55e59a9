using System.Windows.Controls;

namespace AbGui.Controls.NotifyIcon
{
    /// <summary>
    /// Balloon that tells of a failed network connection; its DataContext is a BalloonModel.
    /// </summary>
    public partial class NetworkIssuePopup : UserControl
    {
        public NetworkIssuePopup()
        {
            InitializeComponent();
        }
    }
}
