namespace VelneRa.Enums
{
    /// <summary>
    /// Enum for User types
    /// </summary>
    public enum StartUser
    {
        /// <summary>
        /// ActualUser gives logon-triggered tasks and AllUsers boot-triggered ones.
        /// </summary>
        ActualUser = 1,
        AllUsers = 2
    }
}
