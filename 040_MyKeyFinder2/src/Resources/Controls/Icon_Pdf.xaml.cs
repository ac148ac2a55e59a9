using System.Windows;
using System.Windows.Controls;

namespace Mykeyfinder2.Resources.Controls
{
    /// <summary>
    /// Interaction logic for Icon_Pdf.xaml
    /// </summary>
    public partial class Icon_Pdf : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML markup; there is no other behaviour.
        /// </summary>
        public Icon_Pdf()
        {
            InitializeComponent();
        }
    }
}
