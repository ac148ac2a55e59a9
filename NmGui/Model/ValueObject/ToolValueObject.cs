namespace NmGui.Model.ValueObject
{
    /// <summary>
    /// One entry of a tool list; WashAndGo names only the type, in its ToolValueObservableCollection.
    /// </summary>
    public class ToolValueObject
    {
    }
}
