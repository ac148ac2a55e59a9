namespace VelneRa.Enums
{
    /// <summary>
    /// Location of an autostart entry
    /// </summary>
    public enum Location
    {
        /// <summary>
        /// Values start at 1, so a default of zero matches no member.
        /// </summary>
        Autostart = 1,
        Registry = 2,
        TaskScheduler = 3,
        Undefined = 4
    }
}
