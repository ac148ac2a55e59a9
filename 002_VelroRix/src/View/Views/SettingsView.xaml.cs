namespace VelroRix.View.Views
{
	/// <summary>
	/// The agent's settings; shown while SettingsView is selected.
	/// </summary>
	public partial class SettingsView
	{
		public SettingsView()
		{
			InitializeComponent();
		}
	}
}
