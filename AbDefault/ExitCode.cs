namespace AbDefault
{
    /// <summary>
    /// The exit codes the programs end with.
    /// </summary>
    public enum ExitCode
    {
        Normal = 0,
        Shutdowned = 1
    }
}
