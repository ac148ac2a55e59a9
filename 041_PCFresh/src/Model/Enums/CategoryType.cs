/*
 * Seven category values, Service through SystemInformation, numbered zero to six by default.
 */
namespace PCFresh.Model.Enums
{
    public enum CategoryType
    {

        Service,
        Autorun,
        PowerNow,
        Performance,
        Adjustment,

        Minitools,

        SystemInformation

    }
}
