/*
 * Rules for deriving visibility from several values: all or one, visible, collapsed or hidden.
 */
namespace VelroRix.View.Converters
{
    public enum Option
    {
        VisibleWhenAllVisible,
        VisibleWhenOneVisible,
        VisibleWhenAllCollapsed,
        VisibleWhenOneCollapsed,
        VisibleWhenAllHidden,
        VisibleWhenOneHidden,
    }
}
