namespace PrinoTia.Model.Registration
{
    public enum VersionDifferenceEnums
    {
        None,
        DifferentMinorVersion,
        DifferentMajorVersion
    }
}
