/*
 * Names the seven categories that adjustment entries are grouped under.
 */
namespace AdjustmentsManager.Model.Enum
{
    public enum CategoryEnum
    {
        Visualisation, Startmenu, ExplorerOption, FilesFolders, OperatingSystem,
        Systemstart, Network
    };
}
