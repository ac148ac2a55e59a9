/*
 * Names three access roles, numbered by declaration order from CurrentUser 0 to Administrator 2.
 */
namespace FusionLogic.Models
{
    public enum FileAccessRole
    {
        CurrentUser,
        User,
        Administrator
    }
}
