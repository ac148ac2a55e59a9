/*
 * Window title bar control whose settings are exposed as properties, several of them raising
 * PropertyChanged for bindings. BigTitle switches between two looked-up title styles and left
 * spacings, the Show* flags toggle named containers between Visible and Hidden, and once loaded a
 * left press on Background drags the host window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Backup.Annotations;

namespace Backup.View.Controls
{
	/// <summary>
	/// Interaction logic for Titlebar.xaml
	/// </summary>
	public partial class Titlebar : UserControl, INotifyPropertyChanged
	{
		private string _title;
		private Style _titleStyle;
		private bool _bigTitle;
		private Thickness _bottomSpacing;

		public Titlebar()
		{
			// Runs before InitializeComponent; since _bigTitle starts false, the setter runs and
			// looks up the big style. If TryFindResource finds nothing, TitleStyle stays null.
			BigTitle = true;
			
			InitializeComponent();
			// Registers the control under the name Self in its name scope.
			RegisterName("Self", this);
		}

		public bool ShowCloseControl
		{
			get { return CloseContainer.Visibility == Visibility.Visible; }
			set { CloseContainer.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}

		public bool ShowToggleControl
		{
			get { return ToggleContainer.Visibility == Visibility.Visible; }
			set { ToggleContainer.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}

		public bool ShowMinControl
		{
			get { return MinContainer.Visibility == Visibility.Visible; }
			set { MinContainer.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}

		public bool ShowLabel
		{
			get { return LabelContainer.Visibility == Visibility.Visible; }
			set { LabelContainer.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}
		
		public bool ShowExtraControls
		{
			get { return ExtraControlsContainer.Visibility == Visibility.Visible; }
			set { ExtraControlsContainer.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}

		/// <summary>
		/// Throws outside the designer when the control is not hosted in a Window.
		/// </summary>
		private void Titlebar_OnLoaded(object sender, RoutedEventArgs routedEvent)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return; // Allow designer to load
			}

			var parentWindow = Window.GetWindow(this);

			if (parentWindow == null)
			{
				throw new System.NullReferenceException("No Window parent found!");
			}

			Background.MouseLeftButtonDown += (o, e) => parentWindow.DragMove();
		}

		public bool BigTitle
		{
			get { return _bigTitle; }
			set
			{
				if(value.Equals(_bigTitle))
				{
					return;
				}

				_bigTitle = value;

				// BigTitle raises no notification itself; bindings see the change through
				// TitleStyle and BottomSpacing. The Thickness sets a left margin of 40 or 10.
				TitleStyle = value ? 
					(Style) TryFindResource("RunHeader1Light") : 
					(Style) TryFindResource("RunHeader2Light");

				BottomSpacing = value ? 
					new Thickness(40, 0, 0, 0) : 
					new Thickness(10, 0, 0, 0); 
			}
		}

		public Style TitleStyle
		{
			get { return _titleStyle; }
			set
			{
				if (Equals(value, _titleStyle))
				{
					return;
				}

				_titleStyle = value;
				OnPropertyChanged("TitleStyle");
			}
		}

		/// <summary>
		/// Read live from the mouse; UIElement_OnMouseLeftButton raises its PropertyChanged so
		/// bindings read it again.
		/// </summary>
		public bool IsDragging
		{
			get { return Mouse.LeftButton == MouseButtonState.Pressed; }
		}

		public string Title
		{
			get { return _title; }
			set
			{
				if (value == _title)
				{
					return;
				}

				_title = value;
				OnPropertyChanged("Title");
			}
		}

		public Thickness BottomSpacing
		{
			get{ return _bottomSpacing; }
			set
			{
				if (value.Equals(_bottomSpacing))
				{
					return;
				}

				_bottomSpacing = value;
				OnPropertyChanged("BottomSpacing");
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first keeps an unsubscribe between the check and the call from
			// leaving it null.
			var handler = PropertyChanged;
			
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void UIElement_OnMouseLeftButton(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			OnPropertyChanged("IsDragging");
		}
		
	}
}
