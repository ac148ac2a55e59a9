/*
 * Handler for the Test API event, named by its constructor argument; it always validates, prepares
 * nothing and only writes a debug log line when executed.
 */
using AbApi.Models;

namespace MyKeyFinder2.Api.AbApiHandler
{
    internal class TestHandler : AbApiEventHandler
    {
        public TestHandler(string eventdataName)
        {
            this.EventDataName = eventdataName;
        }

        public override void ExecuteInternal()
        {
            Logger?.Debug("Testhandler's Execute method executed");
        }

        public override void Prepare()
        {
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
