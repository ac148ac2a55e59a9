/*
 * Two records that pair a service name with a status; saved OldServiceConfiguration entries are
 * CurrentService objects.
 */
namespace PowerNow.Model
{
    public class IntendedService
    {
        public string ServiceName{ get; set; }
        public string IntendedStatus { get; set; }
    }
    public class CurrentService
    {
        public string ServiceName { get; set; }
        public string Status { get; set; }
    }
}
