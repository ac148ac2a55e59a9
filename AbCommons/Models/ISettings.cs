namespace AbCommons.Models
{
    /// <summary>
    /// A program's settings that can be written to a file.
    /// </summary>
    public interface ISettings
    {
        void Save(string filePath);
    }
}
