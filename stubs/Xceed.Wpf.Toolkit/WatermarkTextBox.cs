// Stand-in for Xceed's WatermarkTextBox (the toolkit is not served): a text box whose watermark is shown as its tooltip.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public object Watermark
        {
            get => ToolTip;
            set => ToolTip = value;
        }
    }
}
