namespace Talteto.Radio.Indexing
{
    /// <summary>The kind of a cue sheet track.</summary>
    public enum DataType
    {
        Audio
    }
}
