/*
 * Exports the application's settings as app information into the application's output folder,
 * which it derives from the test assembly's own location.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using AbCommons;
using AbCommonsWPF.Helper;
using AbSettings;
using NUnit.Framework;
using AbSettings.Properties;

namespace Mp3CutterTests.NunitTests
{
    [TestFixture]
    public class GenerateConfigFile
    {
        [Test]
        [Category("ConfigExport")]
        public void GenerateConfigFileTest()
        {
            string path = Assembly.GetExecutingAssembly().CodeBase.Substring(8);
            path = Path.GetDirectoryName(path);
              
            // Every "Tests" in the path is removed, so a Mp3CutterTests output folder maps to the
            // matching Mp3Cutter folder.
            if (path != null)
            {
                //remove Tests (for unit-tests)
                path = path.Replace("Tests", "");
                
              
                //export settings
                SettingsPropertyCollection spc = Mp3Cutter.Properties.Settings.Default.Properties;
                var AppInformationDict = ApplicationHelper.CreateAppInformation(spc);

                AppInformationExporter.ExportAppInformation(path, AppInformationDict);
            }



        }
    }
}
