using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FileFusion.View.Controls
{
    /// <summary>
    /// A circle that pulsates while a scan runs.
    /// </summary>
    public partial class PulsateCircleAnimation : UserControl
    {
        public PulsateCircleAnimation()
        {
            InitializeComponent();
        }

        public void StartPulsating()
        {
            ((Storyboard)Resources["Pulsate"]).Begin(this, true);
        }

        public void StopPulsating()
        {
            ((Storyboard)Resources["Pulsate"]).Stop(this);
        }
    }
}
