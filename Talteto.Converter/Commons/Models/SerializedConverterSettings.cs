using System;

namespace Talteto.Converter.Commons.Models
{
    /// <summary>
    /// A converter's settings as text, under the converter's id.
    /// </summary>
    public class SerializedConverterSettings
    {
        public SerializedConverterSettings(Guid pluginId, string settings)
        {
            PluginId = pluginId;
            Settings = settings;
        }

        public Guid PluginId { get; }

        public string Settings { get; }
    }
}
