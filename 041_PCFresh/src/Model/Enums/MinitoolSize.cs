namespace PCFresh.Model.Enums
{
    /// <summary>
    /// Contains the size of the minitool
    /// </summary>
    public enum MinitoolSize
    {
        /// <summary>
        /// Implicit values start at Medium = 0; keep this order.
        /// </summary>
        Medium,
        Big,
        Wide

    }
}
