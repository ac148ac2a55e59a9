namespace AbCommons.Enums
{
    public enum LicenseTypeEnum
    {
        Freeware,
        BASIC,
        SPECIAL,
        FULL
    }
}
