/*
 * Response execution for this app: it passes the given handler map to the base class, then
 * registers a TestHandler for the Test event.
 */
using System.Collections.Generic;
using AbApi.Models;
using AbApi.Helper;
using MyKeyFinder2.Api.AbApiHandler;
using AbApi.Interfaces;

namespace MyKeyFinder2.Api
{
    internal class MyKeyFinder2ResponseExecution : AbApiResponseExecution
    {
        public MyKeyFinder2ResponseExecution(Dictionary<ApiEventHandler, IAbApiEventHandler> handlers) : base(handlers)
        {
            RegisterEventHandler(ApiEventHandler.Test, new TestHandler("test"));
        }
    }
}
