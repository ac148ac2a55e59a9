// Stand-in for the LottieWPF animation control (not served): a plain control that takes an animation file and draws nothing.
using System.Windows.Controls;

namespace LottieWPF
{
    public class LottieAnimationView : Control
    {
        public string FileName { get; set; }

        public void PlayAnimation()
        {
        }

        public void CancelAnimation()
        {
        }
    }
}
