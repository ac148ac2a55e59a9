/*
 * Hosts the loader visuals declared in its XAML; the code only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GreetingCardMaker.View.Controls
{
    /// <summary>
    /// Interaction logic for LoaderControl.xaml
    /// </summary>
    public partial class LoaderControl : UserControl
    {
        public LoaderControl()
        {
            InitializeComponent();
        }
    }
}
