using System.Windows.Controls;

namespace BrowserMask.Controls
{
	/// <summary>
	/// Interaction logic for TabOverview.xaml
	/// </summary>
	public partial class TabOverview : UserControl
	{
		/// <summary>
		/// Markup-only tab with no code logic.
		/// </summary>
		public TabOverview ()
		{
			InitializeComponent ();
		}
	}
}
