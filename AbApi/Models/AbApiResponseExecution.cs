using AbApi.Helper;
using AbApi.Interfaces;
using AbLog.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AbApi.Models
{
    /// <summary>
    /// Runs the registered handlers for the events of an answer:
    /// {"appname": "...", "events": ["DownloadUpdate", ...], "data": {"url": "...", "version": "..."}}.
    /// </summary>
    public class AbApiResponseExecution
    {
        private readonly Dictionary<ApiEventHandler, IAbApiEventHandler> _handlers;

        public AbApiResponseExecution(Dictionary<ApiEventHandler, IAbApiEventHandler> handlers)
        {
            _handlers = handlers ?? new Dictionary<ApiEventHandler, IAbApiEventHandler>();
        }

        public void RegisterEventHandler(ApiEventHandler apiEvent, IAbApiEventHandler handler)
        {
            _handlers[apiEvent] = handler;
        }

        /// <summary>
        /// Each event gets the answer's data; events without a handler are skipped. The finish handler runs last.
        /// </summary>
        public void Execute(JObject response, IAbLog logger)
        {
            var eventData = new AbApiEventData((string)response["appname"], response["data"] ?? new JObject());
            foreach (var name in response["events"] ?? new JArray())
            {
                if (Enum.TryParse((string)name, out ApiEventHandler apiEvent) && apiEvent != ApiEventHandler.FinishApiEventHandler && _handlers.TryGetValue(apiEvent, out var handler))
                {
                    Run(handler, eventData, logger);
                }
                else
                {
                    logger?.Debug("No handler for the API event " + name);
                }
            }

            if (_handlers.TryGetValue(ApiEventHandler.FinishApiEventHandler, out var finishHandler))
            {
                Run(finishHandler, eventData, logger);
            }
        }

        private static void Run(IAbApiEventHandler handler, AbApiEventData eventData, IAbLog logger)
        {
            handler.Logger = logger;
            handler.Execute(eventData);
        }
    }
}
