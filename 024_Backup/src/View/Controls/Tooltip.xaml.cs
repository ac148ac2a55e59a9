/*
 * Tooltip control with Header and Text exposed both as dependency properties and as plain
 * properties that raise PropertyChanged. A shared callback copies each dependency property's new
 * value into the matching plain property, so values set on the dependency properties reach the
 * control's bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Controls
{
	/// <summary>
	///     Interaction logic for Tooltip.xaml
	/// </summary>
	public partial class Tooltip : UserControl, INotifyPropertyChanged
	{
		public static readonly DependencyProperty HeaderProperty;
		public static readonly DependencyProperty TextProperty;

		private string _text;
		private string _header;

		static Tooltip()
		{
			// The defaults "header" and "text" do not fire the callback, so the plain properties
			// stay null until a value is set.
			var metadata = new FrameworkPropertyMetadata("header", PropertyChangedCallback);
			HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(Tooltip), metadata);

			metadata = new FrameworkPropertyMetadata("text", PropertyChangedCallback);
			TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Tooltip), metadata);
		}

		/// <summary>
		/// One callback serves both properties; the property in the event arguments picks the
		/// target.
		/// </summary>
		private static void PropertyChangedCallback(DependencyObject dependencyObject,
		                                            DependencyPropertyChangedEventArgs eventArguments)
		{
			var tooltip = dependencyObject as Tooltip;

			if (tooltip == null)
			{
				return;
			}

			if (eventArguments.Property.Equals(HeaderProperty))
			{
				tooltip.Header = (string) eventArguments.NewValue;
			}

			if (eventArguments.Property.Equals(TextProperty))
			{
				tooltip.Text = (string) eventArguments.NewValue;
			}
		}


		public Tooltip()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Setting Text or Header directly does not write back to the dependency properties.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				if (value == _text)
				{
					return;
				}

				_text = value;
				OnPropertyChanged("Text");
			}
		}

		public string Header
		{
			get { return _header; }
			set
			{
				if (value == _header)
				{
					return;
				}

				_header = value;
				OnPropertyChanged("Header");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		
		[Annotations.NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
