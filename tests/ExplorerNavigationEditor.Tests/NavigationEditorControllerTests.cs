using System.Linq;
using AbLog;
using ExplorerNavigationEditor;
using ExplorerNavigationEditor.Model.Entries;
using ExplorerNavigationEditor.Model.Enums;
using Microsoft.Win32;
using Xunit;

// Entry names are WPF resources (absent under Mono), so only the cloud provider lists run here.
public class NavigationEditorControllerTests
{
    [Fact]
    public void CloudProvidersAreOfferedWhenTheirKeyExistsAndListedWhenPinned()
    {
        const string oneDrive = @"Software\Classes\CLSID\{018D5C66-4533-4307-9B53-224DE2ED1FE6}";
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(oneDrive))
        {
            k.SetValue("System.IsPinnedToNameSpaceTree", 0);
        }
        try
        {
            var controller = new NavigationEditorController(Log.Instance);

            var candidate = controller.GetSideBarCandidates(ExplorerCategory.CloudProvider).Single();
            Assert.Equal(ExplorerItemType.OneDrive, candidate.EntryType);
            Assert.Empty(controller.GetCurrentSidebarEntries(ExplorerCategory.CloudProvider));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(oneDrive);
        }
    }

    [Fact]
    public void AnEntryWithAnUnknownIdGetsThePlaceholderName()
    {
        const string unknown = "{00000000-0000-0000-0000-000000000001}";
        try
        {
            Assert.Equal("Folder not found", new CloudProviderEntry(unknown, Log.Instance).Name);
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\CLSID\" + unknown, false);
        }
    }
}
