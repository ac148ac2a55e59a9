using System;
using AbSettings;
using Mp3Cutter.Utils;
using NUnit.Framework;

namespace Mp3CutterTests.NunitTests
{
    [TestFixture]
    public class GenerateLanguageFiles : AbApiTests //AbApiTests derives from AbAppInitializationBaseTest, which initializes the settings (and thus G.S.AppName) needed to know where to create our files.
    {
        [Test]
        public void GenerateAppLanguageFiles()
        {
            bool fail=true;
            try
            {
                // Any exception is logged and rethrown, so the test fails with the original error;
                // the final assert only passes once writing completed.
                var lang = new  Language();
                lang.WriteLanguageFiles(false);
                fail = false;
            }
            catch (Exception e)
            {
                G.log(e);
                throw;
            }

            Assert.False(fail);
        }
    }
}
