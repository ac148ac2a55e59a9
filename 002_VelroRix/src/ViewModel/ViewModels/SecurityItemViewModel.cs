using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using VelroRix.Helper;
using VelroRix.Resources.Images;

namespace VelroRix.ViewModel.ViewModels;

/// <summary>
/// One tile in a security row. It follows the installed state of its program, switches background
/// and mouse-over icon with it, and either starts the program or opens its details page on click.
/// </summary>
public class SecurityItemViewModel : BaseViewModel
{
    /// <summary>
    /// Header of the SecurityItemViewModel
    /// </summary>
    private readonly string _title;

    /// <summary>
    /// The underlying BaseItemViewModel of the Program
    /// </summary>
    private readonly BaseItemViewModel _baseItemViewModel;

    /// <summary>
    /// Color of the innerBackground when program not installed
    /// </summary>
    private readonly SolidColorBrush _notInstalledInnerBackground = Brushes.LightGray;

    /// <summary>
    /// UserControl as PlayIcon that should be shown in the MouseOverIcon property if the program is installed
    /// </summary>
    private readonly Grid _playIcon;

    /// <summary>
    /// Mouse-over icon while not installed, with the tooltip pointing to the details.
    /// </summary>
    private readonly Grid _infoIcon;

    /// <summary>
    /// Property to return the appropriate background for the security item
    /// </summary>
    public SolidColorBrush InnerBackground
    {
        // The colour given in the constructor shows only while installed. Setting this while not
        // installed changes nothing visible and raises no notification.
        get => Installed ? _innerBackground : _notInstalledInnerBackground;
        set => _innerBackground = value;
    }
    
    private SolidColorBrush _innerBackground;

    /// <summary>
    /// The translated string as Title of the SecurityItemViewModel
    /// </summary>
    public string Title => AbstractApplication.Language.GetTranslation("VelroRix", _title);

    /// <summary>
    /// The icon for the background of the SecurityItemViewModel
    /// </summary>
    public UserControl Icon { get; set; }

    /// <summary>
    /// The icon for the MouseOver 
    /// </summary>
    public Grid MouseOverIcon => GetMouseOverIcon();

    /// <summary>
    /// The RelayCommand for the Click on the Security Icons
    /// </summary>
    public ICommand ClickCommand { get; set; }

    /// <summary>
    /// True when any related program has been installed
    /// </summary>
    public bool Installed => _baseItemViewModel != null && _baseItemViewModel.Installed;

    /// <summary>
    /// CTOR
    /// The relayCommand and the playIcon will be initialised once
    /// </summary>
    /// <param name="baseItemViewModel">The underlying baseItemViewModel of the program</param>
    /// <param name="brush">Color of actice item</param>
    /// <param name="title">Key for the translation service</param>
    /// <param name="icon">Icon for the item</param>
    public SecurityItemViewModel(BaseItemViewModel baseItemViewModel, SolidColorBrush brush, string title,
        UserControl icon)
    {
        _baseItemViewModel = baseItemViewModel;
        _title = title;
        InnerBackground = brush;
        Icon = icon;
        // Both icons are built once per item, so MouseOverIcon returns one of the same two
        // instances on every read.
        _playIcon = GeneratePlayIcon();
        _infoIcon = GenerateInfoIcon();
        ClickCommand = new RelayCommand(Click);

        // With no matching program nothing is subscribed, and Installed stays false for the
        // lifetime of the item.
        if (_baseItemViewModel != null)
        {
            _baseItemViewModel.PropertyChanged += BaseItemViewModelOnPropertyChanged;
        }

        AbstractApplication.Language.LanguageChanged += a =>
        {
            // Title translates on each read, so raising the notification is enough to show the new
            // language.
            InvokePropertyChanged(nameof(Title));
        };
    }

    private static Grid GeneratePlayIcon()
    {
        var icon = new Grid();

        var play = new Play()
        {
            VerticalAlignment = VerticalAlignment.Center,
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        icon.Children.Add(play);

        // A resource reference rather than a fixed value, so the tooltip follows later changes to
        // that resource.
        icon.SetResourceReference(FrameworkElement.ToolTipProperty, "Agent.Button.Start");
        return icon;
    }
    
    private static Grid GenerateInfoIcon()
    {
        var icon = new Grid();

        var circle = new Ellipse()
        {
            Stroke = Brushes.White,
            StrokeThickness = 2,
        };
        icon.Children.Add(circle);
        
        var info = new Info
        {
            Margin = new Thickness(5),
            VerticalAlignment = VerticalAlignment.Center,
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        icon.Children.Add(info);

        icon.SetResourceReference(FrameworkElement.ToolTipProperty, "Agent.Button.Details");
        return icon;
    }

    private void BaseItemViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        // Raised for any property name of the program, because both values derive from its
        // Installed state.
        InvokePropertyChanged(nameof(Installed));
        InvokePropertyChanged(nameof(InnerBackground));
    }

    /// <summary>
    /// If the item is installed, running the program via underlying baseItemViewModel's relaycommand
    /// otherwise open webbrowser with details of the program
    /// </summary>
    /// <param name="obj"></param>
    private void Click(object obj)
    {
        if (Installed)
        {
            // Installed being true guarantees _baseItemViewModel is not null here.
            _baseItemViewModel.StartProgramCommand.Execute(_baseItemViewModel.Executable);
        }
        else
        {
            // This branch also runs when no program matched the AppId, in which case the link
            // helper receives null.
            InternetHelper.OpenUrl(TrackableLinksHelper.GetTrackableDetailLink(_baseItemViewModel));
        }
    }

    /// <summary>
    /// If the program isn't installed the regular icon ist being used as MouseOverIcon, otherwise the PlayIcon
    /// is used as MouseOverIcon
    /// </summary>
    /// <returns>The MouseOverIcon based on the installed state</returns>
    private Grid GetMouseOverIcon()
    {
        return Installed ? _playIcon : _infoIcon;
    }
}
