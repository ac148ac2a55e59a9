/*
 * Outcomes of a login attempt; zero means Unknown.
 */
namespace VelroRix.Model
{
    public enum LoginResult
    {
        Unknown = 0,
        Cancelled = 1,
        WrongCredentials = 2,
        ServerNotReachable = 3,
        Offline = 4,
        Successful = 5
    }
}
