/*
 * The shared base class of the app's pages, adding a Title string that derived views can set or
 * bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Basis-Objekt fuer Anzeigen
    /// </summary>
    public class PageBase : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Title defaults to null until it is set.
        /// </summary>
        public static DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PageBase));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
