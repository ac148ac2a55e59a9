using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;
using Ionic.Zip;
using Microsoft.Win32;
using NorneZa;
using WashAndGo.Api;
using WashAndGo.Api.Results.ResultTree;
using Xunit;
using DeleteMethods = Shredder.Shredder.DeleteMethods;

namespace WashAndGo.Tests
{
    /// <summary>The cleaning layer over the engine: scan, backup, cleaning, protocol, restore.</summary>
    public class ApiTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "WashAndGoTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _key = @"Software\WashAndGoTests_" + Guid.NewGuid().ToString("N");

        public ApiTests()
        {
            Directory.CreateDirectory(_dir);
            Api.Settings.Current = new Api.Settings();
            Backup.DefaultBackupFolder = _dir;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_key))
            {
                key.SetValue("trace1", "a");
                key.SetValue("trace2", "b");
                key.SetValue("other", "c");
            }
            // One application whose registry traces are deleted by a registry group, after a backup group.
            Search.RulesPath = Path.Combine(_dir, "Rules.xml");
            File.WriteAllText(Search.RulesPath, "<Rules><Category><Id>1</Id><Name>Test browser</Name></Category>"
                + "<Registry><Id>50</Id><Name>r</Name><CategoryId>1</CategoryId><RegistryKeyRegex><Hive>HKEY_CURRENT_USER</Hive><KeyRegex>" + _key
                + "</KeyRegex></RegistryKeyRegex><RegistryValueName>trace*</RegistryValueName></Registry>"
                + "<RegistryData><Id>60</Id><Name>d</Name><PatternType>REGISTRY_DATA</PatternType><ParentRegistryPatternId>50</ParentRegistryPatternId>"
                + "<DataType>String</DataType><DataToBeCheckedFor></DataToBeCheckedFor><InvertSearch>true</InvertSearch><ActionWhenToPeroform>DELETE</ActionWhenToPeroform></RegistryData>"
                + "<Group><Id>100</Id><Name>Backup</Name><GroupAction>BACKUP</GroupAction><MoveToGroupAfterSuccessId>101</MoveToGroupAfterSuccessId><MoveToGroupAfterFailureId>104</MoveToGroupAfterFailureId></Group>"
                + "<Group><Id>101</Id><Name>Delete</Name><GroupAction>DELETE</GroupAction><ExecutionOrderIndex>1</ExecutionOrderIndex><MoveToGroupAfterSuccessId>103</MoveToGroupAfterSuccessId><MoveToGroupAfterFailureId>104</MoveToGroupAfterFailureId></Group>"
                + "<Group><Id>105</Id><Name>Registry</Name><GroupAction>CHANGE_REGISTRY_VALUES</GroupAction><ExecutionOrderIndex>2</ExecutionOrderIndex><PatternIds><long>60</long></PatternIds>"
                + "<MoveToGroupAfterSuccessId>103</MoveToGroupAfterSuccessId><MoveToGroupAfterFailureId>104</MoveToGroupAfterFailureId></Group>"
                + "<Group><Id>103</Id><Name>Cleaned</Name><GroupAction>DO_NOTHING</GroupAction></Group><Group><Id>104</Id><Name>Failed</Name><GroupAction>DO_NOTHING</GroupAction></Group></Rules>");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
        }

        private static void Run(Action start, Action<EventHandler> onFinished)
        {
            using (var finished = new ManualResetEventSlim())
            {
                onFinished((sender, e) => finished.Set());
                start();
                Assert.True(finished.Wait(TimeSpan.FromSeconds(60)));
            }
        }

        private Search Scan(bool scanRegistry = true)
        {
            var search = new Search(new ErrorHandler(), "WashAndGoTests" + Guid.NewGuid().ToString("N"), new object(), false) { ScanRegistry = scanRegistry };
            Run(search.Start, handler => search.Finished += handler);
            Assert.Equal(StatusTypes.Finished, search.Status);
            return search;
        }

        private string[] ValueNames()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_key))
                return key.GetValueNames().OrderBy(name => name).ToArray();
        }

        [Fact]
        public void ScanBackupAndClean_RemovesTheTracesAndKeepsTheProtocol()
        {
            Search search = Scan();
            IResultTreeNode browser = search.ResultsTree.GetChildNodeWithName(Search.SEARCH).ChildNodes.Single();
            Assert.Equal("Test browser", browser.Name);
            Assert.Equal(2, browser.GetAllSubnodesOfType(ResultTreeNodeType.RegistryKey).Count());
            Assert.Equal(2, search.NumberOfRegisryKeysToBeDeletedOrChanged);

            Backup backup = search.CreateBackup();
            Run(backup.Start, handler => backup.Finished += handler);
            Cleaner cleaner = backup.CreateClean(DeleteMethods.NORMAL, ProtocolsType.TXT, false);
            Run(cleaner.Start, handler => cleaner.Finished += handler);
            Assert.Equal(new[] { "other" }, ValueNames());
            Assert.Equal(2, cleaner.TracesToBeDeletedCount);

            cleaner.CreateCleanProtocol().Save();
            CleanProtocol protocol = CleanProtocol.LoadAll(_dir).Single();
            Assert.Equal(2, protocol.TracesCount);
            Assert.True(protocol.HasBackup);
            using (var zip = ZipFile.Read(protocol.PdfFile))
            using (var reader = new StreamReader(zip.Entries.Single().OpenReader()))
                Assert.Contains("|trace1 (a)", reader.ReadToEnd());
        }

        [Fact]
        public void LeftOutApplication_IsKeptInTheSettingsAndNeitherSearchedNorCleaned()
        {
            IResultTreeNode browser = Search.GetAllSoftwares("WashAndGoTests" + Guid.NewGuid().ToString("N"), new ErrorHandler())
                .GetChildNodeWithName(Search.SEARCH).ChildNodes.Single();
            browser.IgnoredByCleaner = true;
            string file = Path.Combine(_dir, "Settings.json");
            AbCommons.Helper.SerializationHelper.JsonSerializeToFile(Api.Settings.Current, file);
            Api.Settings.Current = AbCommons.Helper.SerializationHelper.JsonDeserializeFromFile<Api.Settings>(file);

            Assert.True(browser.IgnoredByCleaner);
            Assert.Empty(ApplicationIdHepler.RemoveIgnoredByCleaner(new[] { browser.Id }));
            Search search = Scan();
            Assert.Empty(search.ResultsTree.GetChildNodeWithName(Search.SEARCH).ChildNodes);
            Cleaner cleaner = search.CreateClean(DeleteMethods.NORMAL, ProtocolsType.NO_PROTOCOL, false);
            Run(cleaner.Start, handler => cleaner.Finished += handler);
            Assert.Equal(new[] { "other", "trace1", "trace2" }, ValueNames());
        }

        [Fact]
        public void ShippedRules_HoldTheApplicationsThatTheFirstRunQuestionsSet_EachWithARule()
        {
            Search.RulesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules", "Rules.xml");
            var applications = Search.GetAllApplicationsInDictionary(Search.GetAllSoftwares("WashAndGo", new ErrorHandler()));
            // The ids that Save of the first-run questions sets, browsers first, then mail programs, office files and downloads.
            long[] browsers = { 634249845949564409, 634249845853038889, 634249845866019631, 634249845866319648, 634249845746782811,
                634256795788775367, 634249845749782983, 634255087598004569, 634308782128499830, 634256937763345848, 634330213872374807,
                634310473115455546, 634249845749082943, 635487910827286701, 635939010482799088 };
            long[] mail = { 634363078405244768, 634363079210590831, 634363078607486336, 634383762309617317 };
            long[] others = { 634263710574893307, 636289894816788481 };
            Assert.All(browsers.Concat(mail).Concat(others), id => Assert.Equal(ResultTreeNodeType.Software, applications[id].TreeNodeType));

            // The checks for running browsers and mail programs find one application of each among them.
            Assert.Subset(new HashSet<long>(browsers), new HashSet<long>(new[] { ApplicationIdHepler.ChromeIds(), ApplicationIdHepler.InternetExplorerIds(),
                ApplicationIdHepler.FirefoxIds(), ApplicationIdHepler.OperaIds(), ApplicationIdHepler.SafariIds(), ApplicationIdHepler.EdgeIds() }.Select(ids => ids.Single())));
            Assert.Equal(mail, new[] { ApplicationIdHepler.OutlookIds(), ApplicationIdHepler.InternetThunderbirdIds(), ApplicationIdHepler.WinMailIds(),
                ApplicationIdHepler.OutlookExpressIds() }.Select(ids => ids.Single()));

            var performer = new ActionPerformer(new ErrorHandler(), Search.RulesPath, "WashAndGo");
            var grouped = performer.Patterns.OfType<CGroup>().SelectMany(performer.GroupPatternMapping.GetPatternsForGroup).ToList();
            Assert.All(browsers.Concat(mail).Concat(others), id => Assert.Contains(grouped, pattern =>
                (pattern as CFilePattern)?.ParentDirectories.Any(directory => directory.Category.Id == id) == true || (pattern as CRegistryPattern)?.Category?.Id == id));
        }

        [Fact]
        public void DownloadsAnsweredYesAtFirstStart_StaysInTheSearchesOfThisStartAndTheNext()
        {
            const long downloads = 636289894816788481;
            Search.RulesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules", "Rules.xml");
            var search = new Search(new ErrorHandler(), "WashAndGo", new object(), false);
            // First start: the default exceptions, then the problematic rules of every start; the questions answer yes.
            var exceptions = new Dialog.RuleExceptions(search);
            exceptions.setExceptions();
            exceptions.DisableProblematicRules();
            IResultTreeNode node = Search.GetAllApplicationsInDictionary(Search.GetAllSoftwares("WashAndGo", new ErrorHandler()))[downloads];
            Assert.True(node.IgnoredByCleaner);
            node.IgnoredByCleaner = false;
            Assert.DoesNotContain(downloads, Api.Settings.Current.BlacklistedIds.Concat(search.TemporaryBlacklistedIds));

            var next = new Search(new ErrorHandler(), "WashAndGo", new object(), false);
            new Dialog.RuleExceptions(next).DisableProblematicRules();
            Assert.DoesNotContain(downloads, Api.Settings.Current.BlacklistedIds.Concat(next.TemporaryBlacklistedIds));
        }

        [Fact]
        public void ScanRegistryOff_NoRegistryTraceIsFoundOrCleaned()
        {
            Search search = Scan(false);
            Assert.Empty(search.ResultsTree.GetChildNodeWithName(Search.SEARCH).ChildNodes);
            Cleaner cleaner = search.CreateClean(DeleteMethods.NORMAL, ProtocolsType.NO_PROTOCOL, false);
            Run(cleaner.Start, handler => cleaner.Finished += handler);
            Assert.Equal(new[] { "other", "trace1", "trace2" }, ValueNames());
        }

        [Fact]
        public void Restore_AsksForThePasswordAndPutsTheFilesBack_DeleteBackupRemovesTheArchive()
        {
            string archive = Path.Combine(_dir, "Backup.zip");
            using (var zip = new ZipFile(archive) { Password = "secret" })
            {
                zip.AddEntry("C/Users/me/cookies.txt", "cookie");
                zip.Save();
            }
            var protocol = new CleanProtocol { BackupFile = archive, BasePath = Path.Combine(_dir, "Backup.zip"), HasUserDefinedPassword = true };
            Restore restore = protocol.Restore();
            restore.RestorePath = new Uri(Path.Combine(_dir, "restored"));
            string restored = Path.Combine(_dir, "restored", "C", "Users", "me", "cookies.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(restored));
            File.WriteAllText(restored, "newer cookie");
            restore.UserDefinedPassword = "wrong";
            Run(restore.Start, handler => restore.Finished += handler);
            // ZipCrypto's one-byte check lets a wrong password through now and then; decrypting then fails with
            // another exception. Either way the dialog asks again.
            Assert.True(restore.IsBadPasswordOrException);
            Assert.Equal("newer cookie", File.ReadAllText(restored));

            restore.UserDefinedPassword = "secret";
            Run(restore.Start, handler => restore.Finished += handler);
            Assert.False(restore.IsBadPasswordOrException);
            Assert.Equal("cookie", File.ReadAllText(restored));

            protocol.DeleteBackup();
            Assert.False(File.Exists(archive) || protocol.HasBackup);
        }
    }
}
