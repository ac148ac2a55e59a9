using AbCommons.Helper;

namespace AbCommons.Models
{
    /// <summary>
    /// Base of the programs' settings classes, kept as JSON files.
    /// </summary>
    public class BaseSettings : ISettings
    {
        public string Language { get; set; }

        public bool IsAutomaticUpdateEnabled { get; set; } = true;

        public static T Load<T>(string filePath) where T : BaseSettings
        {
            return SerializationHelper.JsonDeserializeFromFile<T>(filePath);
        }

        public void Save(string filePath)
        {
            SerializationHelper.JsonSerializeToFile(this, filePath);
        }
    }
}
