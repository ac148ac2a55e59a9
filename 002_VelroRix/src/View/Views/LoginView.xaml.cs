/*
 * Code-behind that keeps the password box and the login view model's Password in step, since the
 * box's password is set and read here in code.
 */
using System.Windows.Controls;
using VelroRix.ViewModel.ViewModels;

namespace VelroRix.View.Views
{
	/// <summary>
	/// Interaction logic for LoginView.xaml
	/// </summary>
	public partial class LoginView
	{
		public LoginView()
		{
			InitializeComponent();

			// Each change is copied to the view model, but only when the DataContext is the agent
			// view model.
			PasswordTextControl.PasswordChanged += (sender, args) =>
			{
				if (sender is PasswordBox passwordBox)
				{
					string pw = passwordBox.Password;
					if (DataContext is AgentBaseViewModel vm)
					{
						vm.LoginViewModel.Password = pw;
					}
				}
			};

			AgentBaseViewModel.Instance.LoginViewModel.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName.Equals(nameof(AgentBaseViewModel.Instance.LoginViewModel.Password)))
				{
					// Only a null Password clears the box; other values are never written back to
					// it.
					if (AgentBaseViewModel.Instance.LoginViewModel.Password == null)
					{
						PasswordTextControl.Clear();
					}
				}
			};
		}
	}
}
