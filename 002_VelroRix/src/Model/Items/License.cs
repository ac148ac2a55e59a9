/*
 * License kinds with zero as Unknown; UpdateChecker sends the uppercase name.
 */
namespace VelroRix.Model.Items
{
    public enum License : int
    {
        Unknown = 0,
        Free = 1,
        LitePlus = 2,
        Lite = 3,
        Test = 4,
        Full = 5
    }
}
