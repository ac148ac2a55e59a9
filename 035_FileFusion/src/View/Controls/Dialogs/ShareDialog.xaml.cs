/*
 * Plays one of two storyboards from SharingUserControl's resources each time the shared mediator
 * raises the matching token. The constructor registers both handlers, and the token payload is
 * ignored.
 */
using FileFusion.Model.Mediator;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ShareDialog.xaml
    /// </summary>
    public partial class ShareDialog : UserControl
    {
        private IMediator mediator;

        public ShareDialog()
        {
            InitializeComponent();
            mediator = Model.Mediator.Mediator.Instance;
            mediator.Register(MediatorToken.SwitchShareMethod, switchShareMethod);
            mediator.Register(MediatorToken.SwitchShareMethodBack, SwitchShareMethodBack);
        }

        private void SwitchShareMethodBack(object obj)
        {
            // The resource is cast with as and started directly, so it must exist under this key
            // and be a Storyboard.
            var sb = SharingUserControl.Resources["SwitchShareMethodBack"] as System.Windows.Media.Animation.Storyboard;
            sb.Begin();
        }

        private void switchShareMethod(object obj)
        {
            var sb = SharingUserControl.Resources["SwitchShareMethod"] as System.Windows.Media.Animation.Storyboard;
            sb.Begin();
        }
    }
}
