/*
 * Core variants that RegistrySearcher distinguishes; zero means Unknown.
 */
namespace VelroRix.Model.Items
{
    public enum AbCore
    {
        Unknown = 0,
        AbCore1 = 1,
        AbCore2 = 2,
        AbCoreElectron = 3
    }
}
