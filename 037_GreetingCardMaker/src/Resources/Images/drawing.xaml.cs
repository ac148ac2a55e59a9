/*
 * Code-behind for a XAML user control; the constructor only calls InitializeComponent to load the
 * markup paired with this partial class.
 */
namespace GreetingCardMaker.Resources.Images
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// drawing
    /// </summary>
    public partial class drawing : System.Windows.Controls.UserControl {

        public drawing()
        {
            InitializeComponent();
        }
    }
}
