/*
 * Code-behind for the home view: it loads its markup and, outside the designer, registers itself
 * under the name Self.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace SyncManager.View.Views
{
    public partial class HomeView
    {
        public HomeView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.RegisterName("Self", this);
        }
    }
}
