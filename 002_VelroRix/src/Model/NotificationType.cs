/*
 * Notification kinds, with zero as the Default kind.
 */
namespace VelroRix.Model
{
    public enum NotificationType : int
    {
        Default = 0,
        Update = 1,
        Group = 2
    }
}
