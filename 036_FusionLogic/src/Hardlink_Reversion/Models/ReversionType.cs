namespace FusionLogic.Hardlink_Reversion.Models
{
    /// <summary>
    /// Two ways to turn merged links back into separate copies: Fast or External.
    /// </summary>
    public enum ReversionType
    {
        Fast,
        External
    }
}
