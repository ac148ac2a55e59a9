/*
 * Builds the two SecurityRowViewModel rows, SecurePc and SecureInternet, with three
 * SecurityItemViewModel tiles each. The constructor stores the AgentBaseViewModel first and then
 * fills each row. Each tile comes from its own factory method, which pairs a hex brush, an icon
 * control and a translation key with the BaseItemViewModel found in the software list by a fixed
 * AppId. MissingProgramCount adds up the tiles that are not installed across both rows, and it is
 * re-announced whenever either row's item collection changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using AbCommons.ViewModels;
using AbDefault;
using VelroRix.Resources.Images;

namespace VelroRix.ViewModel.ViewModels;

/// <summary>
///     Contains the agentBaseViewModels for the security categories
/// </summary>
public class SecurityViewModel : BaseViewModel
{
    /// <summary>
    ///     Need reference to agenBaseViewModel (particularly the SoftwareViewModel) to find the BaseItems of the
    ///     securityCategories
    /// </summary>
    private readonly AgentBaseViewModel _agentBaseViewModel;

    /// <summary>
    /// Both rows are assigned during construction, and MissingProgramCount reads both, so neither
    /// may be left unset.
    /// </summary>
    public SecurityRowViewModel SecurePcRowViewModel { get; set; }
    public SecurityRowViewModel SecureInternetRowViewModel { get; set; }

    /// <summary>
    /// A tile counts as missing when its Installed is false, which includes a tile whose program
    /// was not found by AppId. For example, one uninstalled tile in the PC row and two in the
    /// internet row give 1 + 2 = 3.
    /// </summary>
    public int MissingProgramCount
    {
        get
        {
            var securePc = SecurePcRowViewModel.SecurityItemViewModels.Count(x => !x.Installed);
            var secureInternet = SecureInternetRowViewModel.SecurityItemViewModels.Count(x => !x.Installed);
            return securePc + secureInternet;
        }
    }

    /// <summary>
    ///     Converter to create Brush out of HEX-Value
    /// </summary>
    private readonly BrushConverter _converter = new();

    /// <summary>
    ///     CTOR
    ///     Wires the instances of the SecurityRowViewModels with the SecurityItemViewModels
    ///     of the security programs and adds it to the current instance of the SecurityViewModel
    ///     Needs agentBaseViewModel to find the BaseItemsViewModels of the security programs
    /// </summary>
    /// <param name="agentBaseViewModel"></param>
    public SecurityViewModel(AgentBaseViewModel agentBaseViewModel)
    {
        // Must be assigned before the Init calls, because every factory method reads the software
        // list through this field.
        _agentBaseViewModel = agentBaseViewModel;
        InitSecurePcRowViewModel();
        InitSecureInternetRowViewModel();
    }

    private void InitSecurePcRowViewModel()
    {
        // Four translation keys, numbered 0 to 3, that are handed to the row together with its
        // title key.
        Dictionary<int, string> descriptions = new()
        {
            { 0, "Agent.Security.SecurePc.Text0" },
            { 1, "Agent.Security.SecurePc.Text1" },
            { 2, "Agent.Security.SecurePc.Text2" },
            { 3, "Agent.Security.SecurePc.Text3" }
        };

        SecurePcRowViewModel = new SecurityRowViewModel("Agent.Security.SecurePc.Title", descriptions);
        SecurePcRowViewModel.AddItem(GetAntiRansomWare());
        SecurePcRowViewModel.AddItem(GetAntiLogger());
        SecurePcRowViewModel.AddItem(GetUpdateYeti());
        // Subscribed only after the three AddItem calls, so these first additions raise no
        // MissingProgramCount change; only later changes to the collection do.
        SecurePcRowViewModel.SecurityItemViewModels.CollectionChanged += SecureProgramsChanged;
    }

    private void InitSecureInternetRowViewModel()
    {
        Dictionary<int, string> descriptions = new()
        {
            { 0, "Agent.Security.SecureInternet.Text0" },
            { 1, "Agent.Security.SecureInternet.Text1" },
            { 2, "Agent.Security.SecureInternet.Text2" },
            { 3, "Agent.Security.SecureInternet.Text3" }
        };

        SecureInternetRowViewModel = new SecurityRowViewModel("Agent.Security.SecureInternet.Title", descriptions);
        SecureInternetRowViewModel.AddItem(GetAntiBrowserSpy());
        SecureInternetRowViewModel.AddItem(GetKeyDepot());
        SecureInternetRowViewModel.AddItem(GetToolbarTerminator());
        // Both rows share one handler, because either row affects the same total.
        SecureInternetRowViewModel.SecurityItemViewModels.CollectionChanged += SecureProgramsChanged;
    }

    private void SecureProgramsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The property name is passed as a string literal, so renaming MissingProgramCount
        // requires changing this string too.
        InvokePropertyChanged("MissingProgramCount");
    }

    private SecurityItemViewModel GetAntiRansomWare()
    {
        // BrushConverter turns the hex string into a SolidColorBrush; the cast and the
        // null-forgiving operator assume the literal always parses.
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#01BA9A")!;
        var icon = new AntiRansomware
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.AntiRansomware";

        // FirstOrDefault yields null when no item has AppId 82; the tile then reports not
        // installed and shows the light gray background. The lookup runs once, here, during
        // construction.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 82);

        var antiRansomware = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return antiRansomware;
    }

    private SecurityItemViewModel GetAntiLogger()
    {
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#0382A2")!;
        var icon = new AntiLogger
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.AntiLogger";

        // Same lookup with AppId 3; an id that is not in the list leaves this tile without a
        // program.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 3);

        var antiLogger = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return antiLogger;
    }

    private SecurityItemViewModel GetUpdateYeti()
    {
        // Uses the same hex value as the AntiLogger tile, so both tiles in this row share one
        // color.
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#0382A2")!;
        var icon = new UpdateYeti
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.UpdateYeti";

        // Lookup by AppId 51; if several items carried this id, only the first would be used.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 51);

        var updateYeti = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return updateYeti;
    }

    private SecurityItemViewModel GetAntiBrowserSpy()
    {
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#79A63F")!;
        var icon = new AntiBrowserSpy
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.AntiBrowserSpy";

        // Lookup by AppId 7 for the first tile of the internet row.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 7);

        var antiBrowserSpy = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return antiBrowserSpy;
    }

    private SecurityItemViewModel GetKeyDepot()
    {
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#EE9148")!;
        var icon = new KeyDepot
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.KeyDepot";

        // Lookup by AppId 32; a null result makes this tile count toward MissingProgramCount.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 32);

        var keyDepot = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return keyDepot;
    }

    private SecurityItemViewModel GetToolbarTerminator()
    {
        // A dark hex brush, while the icon stays white as on every other tile.
        SolidColorBrush brush = (SolidColorBrush)_converter.ConvertFromString("#1D1E1C")!;
        var icon = new ToolbarTerminator
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        var title = "Agent.Security.Program.ToolbarTerminator";

        // Lookup by AppId 49 for the last tile of the internet row, which completes that row's
        // three items.
        BaseItemViewModel baseItemViewModel =
            _agentBaseViewModel.SoftwareViewModel.BaseItemViewModels.FirstOrDefault(x => x.AppId == 49);

        var toolbarTerminator = new SecurityItemViewModel(baseItemViewModel, brush, title, icon);

        return toolbarTerminator;
    }
}
