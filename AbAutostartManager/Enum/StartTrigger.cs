namespace AbAutostartManager.Enum
{
    /// <summary>
    /// When a program's scheduled task starts it.
    /// </summary>
    public enum StartTrigger
    {
        OnLogin,
        Daily
    }
}
