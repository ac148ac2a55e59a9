/*
 * Carries a message and step counters for an entry-deletion progress report.
 */
namespace FenriTia.Events
{
    public class EntryDeletedEventArgs
    {
        public string Message { get; set; }
        public int CurrentStep { get; set; }
        public int OverallSteps { get; set; }
    }
}
