namespace WashAndGo.Api.Results.ResultTree
{
    /// <summary>
    /// What a node of a result tree stands for: a group of nodes, an application (a top category of
    /// the rules), a category under it, or a trace the search found.
    /// </summary>
    public enum ResultTreeNodeType { Root, Software, Category, Directory, ExecutableFile, RegistryKey }
}
