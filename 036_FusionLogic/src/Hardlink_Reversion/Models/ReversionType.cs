namespace FusionLogic.Hardlink_Reversion.Models
{
    /// <summary>
    /// Ways to turn merged links back into separate copies: Fast, External or Hardlink.
    /// </summary>
    public enum ReversionType
    {
        Fast,
        External,
        Hardlink
    }
}
