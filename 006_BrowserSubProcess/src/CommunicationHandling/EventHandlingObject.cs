using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CommunicationHandling {
    /// <summary>
    /// A message between the tab process and the main window: what happened, and its values in a fixed order.
    /// </summary>
    public class EventHandlingObject {
        public enum EventType {
            TOGGLETOPBAR,
            TABTEXTCHANGED,
            LOADINGSTATE,
            SETFULLSCREEN,
            CREATETAB,
            CLOSETAB,
            WHITELISTANDFAVORITE,
            MESSAGEBOX
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public EventType type;
        public string[] values;

        public EventHandlingObject(EventType type, string[] values) {
            this.type = type;
            this.values = values;
        }
    }
}
