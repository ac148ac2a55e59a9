namespace PCFresh.Model.Enums
{
    /// <summary>
    /// contains the type of the minitool
    /// </summary>
    public enum MinitoolType
    {

        /// <summary>
        /// Implicit values follow declaration order, starting at zero.
        /// </summary>
        Systeminformation,
        MemoryOptimization,
        Assistant,
        OpenWith,
        DiskspaceConsumption
    }
}
