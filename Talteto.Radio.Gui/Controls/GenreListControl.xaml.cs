using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Gui.ViewModels;

namespace Talteto.Radio.Gui.Controls
{
    /// <summary>
    /// The genres (GenreViewModel items); a click on one raises GenreChanged.
    /// </summary>
    public partial class GenreListControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(GenreListControl));

        public GenreListControl()
        {
            InitializeComponent();
        }

        public event Action<Genre> GenreChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private void GenreList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GenreList.SelectedItem is GenreViewModel genre)
            {
                // Cleared again, so that the same genre can be chosen after going back.
                GenreList.SelectedItem = null;
                GenreChanged?.Invoke(genre.Genre);
            }
        }
    }
}
