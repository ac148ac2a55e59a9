using Newtonsoft.Json.Linq;

namespace AbApi.Models
{
    /// <summary>
    /// What an event handler gets: the program the answer is for and the answer's data.
    /// </summary>
    public class AbApiEventData
    {
        public AbApiEventData(string appName, JToken data)
        {
            AppName = appName;
            Data = data;
        }

        public string AppName { get; }

        public JToken Data { get; }
    }
}
