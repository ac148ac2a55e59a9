namespace AbCommons.Models
{
    /// <summary>
    /// What a build is for.
    /// </summary>
    public enum Purpose
    {
        default_,
        Download,
        PaidVersion,
        Promo,
        Commercial,
        Free,
        Full,
        Lite
    }
}
