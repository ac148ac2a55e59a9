/*
 * Empty internal class with a parameterless constructor and no data; other assemblies cannot see
 * it.
 */
namespace TelriTec.Models.Software
{
    class VideoSettings
    {
        public VideoSettings()
        {
            
        }
    }
}
