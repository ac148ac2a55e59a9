/*
 * DoSomething raises SomethingHappened with empty event args; the null-conditional invoke makes it
 * a no-op when nobody has subscribed.
 */
using System;

namespace MyKeyFinder2
{
    public  class HelpFunctionHandler
    {
        public event EventHandler SomethingHappened;

        public  void DoSomething()
        {
            SomethingHappened?.Invoke(this, EventArgs.Empty);
        }
    }

    class Observer
    {
        public void HandleEvent(object sender, EventArgs args)
        {
        }
    }
}
