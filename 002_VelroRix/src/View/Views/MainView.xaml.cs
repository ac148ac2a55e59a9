namespace VelroRix.View.Views
{
	/// <summary>
	/// The product list and the security overview, switched by the menu; shown while MainView is selected.
	/// </summary>
	public partial class MainView
	{
		public MainView()
		{
			InitializeComponent();
		}
	}
}
