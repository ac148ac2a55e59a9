/*
 * One watched application: its process name, an ignore flag and a path.
 */
namespace PowerNow.Model
{
    public class ApplicationEntry
    {
        public string ApplicationName { get; set; }
        public bool IsIgnored { get; set; }
        public string ApplicationPath { get; set; }
    }
}
