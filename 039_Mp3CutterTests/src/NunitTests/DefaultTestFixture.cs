/*
 * Checks that tests see initialized settings, the expected deployed files and a working zip round
 * trip. The static constructor of AbAppInitializationBaseTest fills the settings before the first
 * instance of this fixture exists. Problems is one static dictionary for the whole fixture, and
 * TearDown passes it to ReportPadProblems with the version and year from the settings after the
 * tests have run. CheckIfAllFilesAreThere is static, so AppSpecificFixure can also call it as a
 * plain method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Tests;
using AbFlexTrans;
using AbLiteRegistration;
using NUnit.Framework;
using AbSettings;

namespace Mp3CutterTests.NunitTests
{
    [TestFixture]
    class DefaultTestFixture: AbAppInitializationBaseTest
    {
        /// <summary>
        /// Static, so every instance and TearDown share one dictionary; as in UnitTestHelper, keys
        /// name a problem and values say how to resolve it.
        /// </summary>
        public static Dictionary<string, string> Problems = new Dictionary<string, string>();
      
        /// <summary>
        /// These fields read G.S when the fixture is constructed, before the base static constructor
        /// has filled the settings.
        /// </summary>
        readonly string myAppName = G.S.AppName;
        readonly string year = G.S.Year;
        readonly string appName = G.S.AppName;
        readonly AbFlexTrans.AbFlexTrans abflextrans = G.AbFlexTrans;
        readonly string version = G.S.AppVersion;
        readonly float versionFloat = G.VersionFloat;
      
        [TestFixtureSetUp]
        public void TestFixureSetup()
        {
            
        }

        [SetUp]
        public void Setup()
        {
        }

		[Test]
        public void AppInitializedTest()
        {
            Assert.NotNull(G.Language);
            Assert.True(!String.IsNullOrWhiteSpace(G.S.AppName), "Settings don't seem to be initialized!");
            // Passes only when the name is exactly "Mp3Cutter", compared case-sensitively.
            Assert.True("Mp3Cutter" == G.S.AppName, "Seems the appName wasn't changed via search-replace in the test project, still Mp3Cutter here!");
        }
 
        [Test]
        public void SettingsCompleteTest()
        {
            Assert.IsNotEmpty(G.S.AppName, "AppName should not be empty");
            Assert.IsNotEmpty(G.S.AppVersion, "AppVersion should not be empty");
        }

		[Test]
		public static void CheckIfAllFilesAreThere()
		{
			// ReSharper disable AssignNullToNotNullAttribute
			var files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
			Console.WriteLine("Checking if files are (not) present in directory: " + AppDomain.CurrentDomain.BaseDirectory);
			// ReSharper restore AssignNullToNotNullAttribute
			List<string> fileNames = files.Select(file => new FileInfo(file)).Select(fi => fi.Name).ToList();
			
			var shouldNotBeInDirectory = new List<string> { "README.txt"};
			List<string> shouldBeInDirectory;

        
				var shouldNotBeInLangDirectory = new List<string>
				                      	{"AbFlexTrans.dll", "README.txt", "log4net.dll"};

				shouldBeInDirectory = new List<string>
				                      	{
				                      		"AbFlexTransEditor.exe",
				                      		"AbBugReporter.dll",
				                      		"AbCommons.dll",
				                      		"AbFlexTrans.dll",
				                      		"AbLiteRegistration.dll",
				                      		"AbSettingsKeeper.dll",
				                      		"VelroRix.dll",
				                      		"AbWpfRegistration.dll",
				                      		"ICSharpCode.SharpZipLib.dll",
				                      		"AbGui.dll",
											"log4net.dll"
				                      	};

				// Names are compared exactly and case-sensitively. The first missing file throws,
				// so any later missing files go unreported.
				foreach (var requiredFile in shouldBeInDirectory)
				{
					if (!fileNames.Contains(requiredFile))
					{
						Console.WriteLine("File {0} missing in Application Directory!!!", requiredFile);
						throw new Exception("File " + requiredFile + " is missing in the applications directory!");
					}
				}

				// Reached only after every required file was found.
				foreach (var anEnumerable in shouldNotBeInDirectory)
				{
					if (fileNames.Contains(anEnumerable))
					{
						Console.WriteLine("File {0} should not be in Application Directory!!!", anEnumerable);
						throw new Exception("File " + anEnumerable + " should not be in the applications directory!");
					}
				}

			{
				
				// The lang subfolder has to exist, because Directory.GetFiles throws when it is
				// absent. Inside it, the listed libraries and README must not appear.
				var langfiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\lang");
				Console.WriteLine("Checking if files are (not) present in lang-directory: " + AppDomain.CurrentDomain.BaseDirectory + "\\lang");
				List<string> langfileNames = langfiles.Select(file => new FileInfo(file)).Select(fi => fi.Name).ToList();
				foreach (var anEnumerable in shouldNotBeInLangDirectory)
				{
					if (langfileNames.Contains(anEnumerable))
					{
						Console.WriteLine("File {0} should not be in Application Directory!!!", anEnumerable);
						throw new Exception("File " + anEnumerable + " should not be in the applications directory!");
					}
				}
			}
		}
			
        [Test]
        public void SharpZipLibHelper()
        {
            // The non-ASCII letters and symbols check that the text comes back unchanged after
            // being written with a password and read again.
            var teststring = "TESTSTRING2 cwacascascknsalkcnaslkcnaslkcnaith üöä and diverse signs as @ and ?$/§&$%";
            var zipEntryInnerName = "teststring2.txt";
            var pass = "mypasswordphrasethatilikealot";
            // The zip file goes into the current working directory, which can differ from the
            // assembly's base directory.
            var path = Directory.GetCurrentDirectory();
            path += "\\test.data";

            AbLiteRegistration.SharpZipLibHelper.WriteTextToZipFile(teststring, zipEntryInnerName, pass, path);
            var resultstring = AbLiteRegistration.SharpZipLibHelper.GetZippedTextFileAsString(zipEntryInnerName, pass, path);
            // A failed assertion throws, so the file is deleted only when the text matched.
            Assert.True(resultstring==teststring);
            // ReSharper disable AssignNullToNotNullAttribute
            File.Delete(path);
            // ReSharper restore AssignNullToNotNullAttribute
        }

        [TestFixtureTearDown]
        public void TearDown()
        {
            // Reports the PAD problems collected in the shared dictionary using the current version
            // and year from the settings.
            UnitTestHelperBase.ReportPadProblems(G.S.AppVersion, G.S.Year, Problems);
        }
   
    }

	
}
