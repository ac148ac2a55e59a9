/*
 * Runs app-specific NUnit checks: one passes only if the shared deployed-file check throws
 * nothing, the other joins comma-split digits, so "1,2,...,9" becomes "123456789".
 */
using System;
using AbSettings;
using NUnit.Framework;
using AbLiteRegistration;

namespace Mp3CutterTests.NunitTests
{
    [TestFixture]
    public class AppSpecificFixure
    {
		[Test]
		public void OverviewWindowTest(){
			Assert.DoesNotThrow(()=>DefaultTestFixture.CheckIfAllFilesAreThere(), "Not all files are present!");
		}

        [Test]
        public void Example()
        {
            string input = "1,2,3,4,5,6,7,8,9";
            string[] arr = input.Split(',');
            string newString = "";
            foreach (var s in arr)
            {
                newString += s;
            }
            Assert.True(newString=="123456789");
        }
    }
}
