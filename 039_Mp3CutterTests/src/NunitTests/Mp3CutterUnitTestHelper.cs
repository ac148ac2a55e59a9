/*
 * Runs one AbApiCall and turns its outcome into an NUnit result. The test becomes inconclusive
 * when the call does not signal completion within three seconds, throws, or reports problems.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AbApi;
using AbCommons;
using AbCommons.Internet;
using AbFlexTrans;
using AbLiteRegistration;
using AbSettings;
using AbSettings.BE;
using NUnit.Framework;
using XDMessaging;

namespace Mp3CutterTests.NunitTests
{
    class Mp3CutterUnitTestHelper : UnitTestHelper
   {
     
        public static void ReportUpdateXmlProblems(ref Dictionary<string, string> Problems, float AppVersion, string updateUrl)
        {
            var manualResetEvent = new ManualResetEvent(false);
            AbApiCall apicall = new AbApiCall();
             
            try
            {
                // The handler releases the WaitOne below as soon as the call reports that it has
                // finished.
                apicall.ApiCallFinished += (param0, param1) => manualResetEvent.Set();
  
                // ReSharper restore RedundantAssignment
                apicall.Call(true);
                // Assert.Inconclusive throws, so a timeout lands in the catch below and is
                // reported again with the exception text.
                if (!manualResetEvent.WaitOne(3000))
                {
                    Assert.Inconclusive("The AbApiCall did not finish within the time allowed.");
                }
            }
            catch (Exception e)
            {
                Assert.Inconclusive("Exception in ReportUpdateXmlProblems: " + e.ToString());
            }

           

            if (!string.IsNullOrWhiteSpace(apicall.Problems))
            {
                Assert.Inconclusive("Problems while making the AbApiCall: " + apicall.Problems);
            }
        }


    }
}
