/*
 * Exposes an Items dependency property so a bound collection of ActionItem values can be handed to
 * the control. Each time the property changes, the static callback pushes the new collection into
 * the ActionList element's ItemsSource.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AbCommons;
using AbSettings;
using AntiBrowserSpyLibrary.BrowserMask;

namespace BrowserMask.Controls
{
	public partial class ActionListUserControl : UserControl
	{
		public static DependencyProperty ItemsProperty = DependencyProperty.Register ("Items", typeof(ObservableCollection<ActionItem>), typeof(ActionListUserControl), new PropertyMetadata (new PropertyChangedCallback (ItemsCallback)));

		public ActionListUserControl ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// A value that is not an ObservableCollection of ActionItem becomes null through the
		/// as-cast, which clears the list.
		/// </summary>
		private static void ItemsCallback (DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ActionListUserControl).ActionList.ItemsSource = e.NewValue as ObservableCollection<ActionItem>;
		}

		[Browsable (true)]
		[Category ("Common")]
		public ObservableCollection<ActionItem> Items
		{
			get {
				return (ObservableCollection<ActionItem>)GetValue (ItemsProperty);
			}
			set { 
				SetValue (ItemsProperty, value); 
			}
		}
	}
}
