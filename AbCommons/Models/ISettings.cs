namespace AbCommons.Models
{
    /// <summary>
    /// A program's settings that can be written to a file: the language and the automatic update check
    /// that every program has.
    /// </summary>
    public interface ISettings
    {
        string Language { get; set; }

        bool IsAutomaticUpdateEnabled { get; set; }

        void Save(string filePath);
    }
}
