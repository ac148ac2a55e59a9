using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Gui.ViewModels;

namespace Talteto.Radio.Gui.Controls
{
    /// <summary>
    /// The stations (StationViewModel items) of the genre, the country and the search text, or the favourites
    /// alone. A station without a country shows under every country. In the genre whose id is CustomGenreId the
    /// user can add a station: OnSaveRequested hands it on.
    /// </summary>
    public partial class StationListControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = Register(nameof(ItemsSource), typeof(IList));
        public static readonly DependencyProperty GenreProperty = Register(nameof(Genre), typeof(Genre));
        public static readonly DependencyProperty CountryProperty = Register(nameof(Country), typeof(StationCountry));
        public static readonly DependencyProperty SearchTextProperty = Register(nameof(SearchText), typeof(string));
        public static readonly DependencyProperty FavouritesOnlyProperty = Register(nameof(FavouritesOnly), typeof(bool));
        public static readonly DependencyProperty CustomGenreIdProperty = Register(nameof(CustomGenreId), typeof(Guid));

        private ListCollectionView _view;

        public StationListControl()
        {
            InitializeComponent();
        }

        public event Action<Station> OnSaveRequested;

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Genre Genre
        {
            get => (Genre)GetValue(GenreProperty);
            set => SetValue(GenreProperty, value);
        }

        public StationCountry Country
        {
            get => (StationCountry)GetValue(CountryProperty);
            set => SetValue(CountryProperty, value);
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public bool FavouritesOnly
        {
            get => (bool)GetValue(FavouritesOnlyProperty);
            set => SetValue(FavouritesOnlyProperty, value);
        }

        public Guid CustomGenreId
        {
            get => (Guid)GetValue(CustomGenreIdProperty);
            set => SetValue(CustomGenreIdProperty, value);
        }

        /// <summary>
        /// Shows the station anew, for example after its favourite state changed.
        /// </summary>
        public void UpdateStationViewModel(StationViewModel stationViewModel)
        {
            Dispatcher.BeginInvoke(new Action(() => _view?.Refresh()));
        }

        private static DependencyProperty Register(string name, Type type)
        {
            return DependencyProperty.Register(name, type, typeof(StationListControl),
                new PropertyMetadata(type.IsValueType ? Activator.CreateInstance(type) : null, (d, e) => ((StationListControl)d).Update(e.Property)));
        }

        private void Update(DependencyProperty property)
        {
            if (property == ItemsSourceProperty)
            {
                // An own view, so that lists of the same stations filter apart.
                _view = ItemsSource == null ? null : new ListCollectionView(ItemsSource) { Filter = Show };
                StationList.ItemsSource = _view;
            }
            else
            {
                _view?.Refresh();
            }
            AddStationPanel.Visibility = !FavouritesOnly && Genre != null && Genre.Id == CustomGenreId ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool Show(object item)
        {
            var station = ((StationViewModel)item).Station;
            if (FavouritesOnly)
            {
                return ((StationViewModel)item).IsFavourite;
            }
            if (Genre != null && !station.GenreIds.Contains(Genre.Id))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Country?.CountryCode) && !string.IsNullOrEmpty(station.CountryCode)
                && !string.Equals(Country.CountryCode, station.CountryCode, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return string.IsNullOrWhiteSpace(SearchText)
                   || (station.Name ?? string.Empty).IndexOf(SearchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (Genre == null || string.IsNullOrWhiteSpace(NewStationName.Text) || string.IsNullOrWhiteSpace(NewStationUrl.Text))
            {
                return;
            }
            var station = new Station { Id = Guid.NewGuid(), Name = NewStationName.Text.Trim(), StreamUrl = NewStationUrl.Text.Trim() };
            station.GenreIds.Add(Genre.Id);
            NewStationName.Text = NewStationUrl.Text = string.Empty;
            OnSaveRequested?.Invoke(station);
        }
    }
}
