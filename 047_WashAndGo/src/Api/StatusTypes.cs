namespace WashAndGo.Api
{
    /// <summary>
    /// Where a search stands.
    /// </summary>
    public enum StatusTypes { NotStarted, Processing, Finished }
}
