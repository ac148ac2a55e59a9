using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ChuckCore.CModel.Enums;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Perform;
using Ionic.Zip;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository;
using Microsoft.Win32;
using NorneZa;
using Xunit;
using DeleteMethods = Shredder.Shredder.DeleteMethods;

namespace ChuckCore.Tests
{
    public class ActionPerformerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ChuckCoreTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _key = @"Software\ChuckCoreTests_" + Guid.NewGuid().ToString("N");
        private readonly object _sync = new object();
        private readonly DiskState _disk = new DiskState('C', new List<DeviceTypes>(), ThreeStateBoolean.UNDEFINED, null);
        private WgoResults _results;

        public ActionPerformerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(_key, false);
        }

        /// <summary>A performer over a rules file of the given patterns, scanned once.</summary>
        private ActionPerformer Scan(string patterns, Action<ActionPerformer> beforeScan = null, ErrorHandler errorHandler = null)
        {
            string path = Path.Combine(_dir, "rules.xml");
            File.WriteAllText(path, "<Rules>" + patterns + "</Rules>");
            var performer = new ActionPerformer(errorHandler ?? new ErrorHandler(), path, "ChuckCoreTests");
            performer.NotificationMediator.InvokeEventsSynchronus = true;
            performer.NotificationMediator.WashAndGoResultsCreated += results => _results = results;
            beforeScan?.Invoke(performer);
            performer.Execute(_sync);
            return performer;
        }

        private string Registry(int id, string key, string value)
        {
            return "<Registry><Id>" + id + "</Id><Name>r" + id + "</Name><RegistryKeyRegex><Hive>HKEY_CURRENT_USER</Hive><KeyRegex>"
                   + key + "</KeyRegex></RegistryKeyRegex><RegistryValueName>" + value + "</RegistryValueName></Registry>";
        }

        private static string Group(int id, string name, string action, string patternIds = "", int success = 0, int failure = 0)
        {
            return "<Group><Id>" + id + "</Id><Name>" + name + "</Name><GroupAction>" + action + "</GroupAction><PatternIds>" + patternIds
                   + "</PatternIds><MoveToGroupAfterSuccessId>" + success + "</MoveToGroupAfterSuccessId><MoveToGroupAfterFailureId>"
                   + failure + "</MoveToGroupAfterFailureId></Group>";
        }

        private const string TraceFilePattern = "<File><Id>1</Id><Name>Traces</Name></File>";

        private static CGroup GroupNamed(ActionPerformer performer, string name)
        {
            return performer.Patterns.OfType<CGroup>().Single(group => group.Name == name);
        }

        private FileState AddFileState(ActionPerformer performer, string group, string fileName, bool deletePrevented = false)
        {
            string path = Path.Combine(_dir, fileName);
            if (!File.Exists(path))
                File.WriteAllText(path, "trace of " + fileName);
            var state = new FileState(new FileInfo(path), _disk, null, performer.Patterns.OfType<CFilePattern>().First(), deletePrevented);
            GroupNamed(performer, group).States.Add(state);
            return state;
        }

        private string HardLink(string path)
        {
            string link = path + ".link";
            Process.Start("ln", "\"" + path + "\" \"" + link + "\"").WaitForExit();
            return link;
        }

        [Fact]
        public void LoadRules_TheShippedRulesFileLinksItsPatterns()
        {
            string rules = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules", "Rules.xml");
            var performer = new ActionPerformer(new ErrorHandler(), rules, "ChuckCoreTests");

            var tempFiles = performer.Patterns.OfType<CFilePattern>().Single(pattern => pattern.Id == 30);
            Assert.Equal(10, tempFiles.ParentDirectories.Single().Disks.Single().Id);
            Assert.Equal("Windows", tempFiles.ParentDirectories.Single().Category.ParentCategory.Name);
            Assert.Equal("Delete", GroupNamed(performer, "Backup").MoveToGroupAfterSuccess.Name);
            Assert.True(performer.Patterns.OfType<CFilePattern>().Single(pattern => pattern.Id == 31).DeletePrevented);
            // A registry data pattern brings its key pattern, a file pattern its disk.
            Assert.Contains(performer.GroupPatternMapping.GetPatternsForGroup(GroupNamed(performer, "Clear registry history")), pattern => pattern.Id == 50);
            Assert.Contains(performer.GroupPatternMapping.GetPatternsForGroup(GroupNamed(performer, "Backup")), pattern => pattern.Id == 10);
        }

        [Fact]
        public void Scan_FindsTheRegistryTracesAndGroupsThemInTheResults()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_key))
            {
                key.SetValue("trace1", "a");
                key.SetValue("trace2", "b");
                key.SetValue("other", "c");
            }

            Scan(Registry(1, _key, "trace*") + Group(10, "Found", "DO_NOTHING", "<long>1</long>"));

            Assert.Equal(new[] { "trace1", "trace2" }, _results.GetRegistryStates("Found").Select(state => state.ValueName).OrderBy(name => name));
            Assert.Equal(2, _results.GetAllStatesForGroup(null).Count);
        }

        [Fact]
        public void ChangeRegistryValues_SetsDeletesAndCreatesValues()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_key))
            {
                key.SetValue("setme", 0, RegistryValueKind.DWord);
                key.SetValue("deleteme", "x");
            }
            string data = "<RegistryData><Id>2</Id><Name>set</Name><ParentRegistryPatternId>1</ParentRegistryPatternId><DataType>DWord</DataType>"
                          + "<DataToBeCheckedFor>1</DataToBeCheckedFor><DataToBeSet>1</DataToBeSet><InvertSearch>true</InvertSearch>"
                          + "<ActionWhenToPeroform>CHANGE_REGISTRY_VALUES</ActionWhenToPeroform></RegistryData>"
                          + "<RegistryData><Id>4</Id><Name>delete</Name><ParentRegistryPatternId>3</ParentRegistryPatternId><DataType>String</DataType>"
                          + "<DataToBeCheckedFor></DataToBeCheckedFor><InvertSearch>true</InvertSearch><ActionWhenToPeroform>DELETE</ActionWhenToPeroform></RegistryData>"
                          + "<RegistryData><Id>6</Id><Name>create</Name><ParentRegistryPatternId>5</ParentRegistryPatternId><DataType>String</DataType>"
                          + "<DataToBeSet>yes</DataToBeSet><CreateKeyIfItDoesntExist>true</CreateKeyIfItDoesntExist>"
                          + "<ActionWhenToPeroform>CHANGE_REGISTRY_VALUES</ActionWhenToPeroform></RegistryData>";
            ActionPerformer performer = Scan(Registry(1, _key, "setme") + Registry(3, _key, "deleteme") + Registry(5, _key + @"\new", "created") + data
                                             + Group(10, "Change", "CHANGE_REGISTRY_VALUES", "<long>2</long><long>4</long><long>6</long>", 11, 12)
                                             + Group(11, "Done", "DO_NOTHING") + Group(12, "Failed", "DO_NOTHING"));

            performer.ExecuteGroupWithName(_sync, "Change", DeleteMethods.NORMAL);

            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_key))
            {
                Assert.Equal(1, key.GetValue("setme"));
                Assert.Null(key.GetValue("deleteme"));
            }
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_key + @"\new"))
                Assert.Equal("yes", key.GetValue("created"));
            Assert.Equal(3, GroupNamed(performer, "Done").States.GetListOfType<RegistryDataState>().Count);
        }

        [Fact]
        public void ZipBackup_ArchivesTheGroupsFilesAndMovesTheStatesOn()
        {
            ActionPerformer performer = Scan(TraceFilePattern + Group(10, "Backup", "BACKUP", "<long>1</long>", 11, 12)
                                             + Group(11, "Delete", "DELETE") + Group(12, "Failed", "DO_NOTHING"));
            FileState saved = AddFileState(performer, "Backup", "a.txt");
            FileState missing = AddFileState(performer, "Backup", "gone.txt");
            File.Delete(missing.FileName);
            performer.BackupDestionationDirectory = Directory.CreateDirectory(Path.Combine(_dir, "backups"));

            performer.ExecuteGroupWithName(_sync, "Backup");

            string archive = Directory.GetFiles(Path.Combine(_dir, "backups"), "*.zip").Single();
            using (ZipFile zip = ZipFile.Read(archive))
                Assert.Equal(new[] { saved.FileName.TrimStart('/') }, zip.Entries.Select(entry => entry.FileName));
            Assert.Contains(saved, GroupNamed(performer, "Delete").States);
            Assert.Contains(missing, GroupNamed(performer, "Failed").States);
        }

        [Fact]
        public void DeleteTraces_PlainlyOrThroughTheShredder()
        {
            ActionPerformer performer = Scan(TraceFilePattern + Group(10, "Delete", "DELETE", "", 11) + Group(11, "Deleted", "DO_NOTHING"));
            FileState plain = AddFileState(performer, "Delete", "plain.txt");
            string plainLink = HardLink(plain.FileName);

            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.NORMAL);

            FileState shredded = AddFileState(performer, "Delete", "shredded.txt");
            string shreddedLink = HardLink(shredded.FileName);
            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.FAST);

            Assert.False(File.Exists(plain.FileName));
            Assert.False(File.Exists(shredded.FileName));
            Assert.Equal("trace of plain.txt", File.ReadAllText(plainLink));
            Assert.All(File.ReadAllBytes(shreddedLink), value => Assert.Equal(0, value));
            Assert.Equal(new[] { plain, shredded }, GroupNamed(performer, "Deleted").States.GetListOfType<FileState>());
        }

        [Fact]
        public void DeleteWithRulesLeftOut_TakesAChosenDirectoryWithoutARule()
        {
            ActionPerformer performer = Scan(TraceFilePattern + Group(10, "Delete", "DELETE", "", 11) + Group(11, "Deleted", "DO_NOTHING"));
            var chosen = new DirectoryState(_disk, Directory.CreateDirectory(Path.Combine(_dir, "chosen")).FullName, null);
            GroupNamed(performer, "Delete").States.Add(chosen);

            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.NORMAL, new Dictionary<long, bool> { { 1, true } });

            Assert.Contains(chosen, GroupNamed(performer, "Deleted").States);
        }

        [Fact]
        public void DeletingAProtectedFile_IsReportedThroughThePerformersErrorHandler()
        {
            ILoggerRepository repository = LogManager.CreateRepository("ChuckCoreTests" + Guid.NewGuid().ToString("N"));
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(repository, memory);
            var errorHandler = new ErrorHandler(LogManager.GetLogger(repository.Name, "ChuckCoreTests"), "ChuckCoreTests", 1);
            ActionPerformer performer = Scan(TraceFilePattern + Group(10, "Delete", "DELETE", "", 11) + Group(11, "Deleted", "DO_NOTHING"), null, errorHandler);
            FileState profiles = AddFileState(performer, "Delete", "profiles.ini", true);

            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.NORMAL);

            Assert.True(File.Exists(profiles.FileName));
            Assert.Contains(memory.GetEvents(), logged => logged.Level == Level.Error);
        }

        [Fact]
        public void CleanFileContent_ReplacesTheMatchesInTheFile()
        {
            string content = "<FileContent><Id>2</Id><Name>secrets</Name><ParentFilePatternId>1</ParentFilePatternId><ContentRegex>^secret=.*$</ContentRegex>"
                             + "<ContentRegexReplacement>secret=</ContentRegexReplacement><ContentRegexReplacedGroup>-1</ContentRegexReplacedGroup>"
                             + "<ReplaceRegexAction>REPLACE_REGEXES</ReplaceRegexAction><RegexType>REGULAR_EXPRESSION</RegexType></FileContent>";
            ActionPerformer performer = Scan(TraceFilePattern + content + Group(10, "Replace", "REPLACE_REGEXES", "<long>2</long>", 11)
                                             + Group(11, "Done", "DO_NOTHING"));
            string path = Path.Combine(_dir, "app.ini");
            File.WriteAllText(path, "keep=1\nsecret=123\nkeep=2\nsecret=456\n");
            FileState file = AddFileState(performer, "Replace", "app.ini");
            var contentState = new FileContentState(performer.Patterns.OfType<CFileContentPattern>().Single(), file, 2, 20);
            GroupNamed(performer, "Replace").States.Add(contentState);

            performer.ExecuteGroupWithName(_sync, "Replace");

            Assert.Equal("keep=1\nsecret=\nkeep=2\nsecret=\n", File.ReadAllText(path));
            Assert.Contains(contentState, GroupNamed(performer, "Done").States);
        }

        [Fact]
        public void AbortDuringTheScan_StopsTheAutomaticGroupActions()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_key))
                key.SetValue("setme", 0, RegistryValueKind.DWord);
            string data = "<RegistryData><Id>2</Id><Name>set</Name><ParentRegistryPatternId>1</ParentRegistryPatternId><DataType>DWord</DataType>"
                          + "<DataToBeCheckedFor>1</DataToBeCheckedFor><DataToBeSet>1</DataToBeSet><InvertSearch>true</InvertSearch>"
                          + "<ActionWhenToPeroform>CHANGE_REGISTRY_VALUES</ActionWhenToPeroform></RegistryData>";
            string path = Path.Combine(_dir, "rules.xml");
            File.WriteAllText(path, "<Rules>" + Registry(1, _key, "setme") + data + Group(10, "Change", "CHANGE_REGISTRY_VALUES", "<long>2</long>", 11, 12)
                                    + Group(11, "Done", "DO_NOTHING") + Group(12, "Failed", "DO_NOTHING") + "</Rules>");
            var performer = new ActionPerformer(new ErrorHandler(), path, "ChuckCoreTests", true);
            performer.NotificationMediator.InvokeEventsSynchronus = true;
            performer.NotificationMediator.ActionFinished += step => { if (step == ActionStep.SCANNING_FOR_REGISTRY_DATA) performer.Abort(); };

            performer.Execute(_sync);

            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_key))
                Assert.Equal(0, key.GetValue("setme"));
        }

        [Fact]
        public void ProgressIsReported_AndAbortStopsScanAndDelete()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_key))
                key.SetValue("trace", "a");
            string rules = TraceFilePattern + Registry(2, _key, "trace") + Group(10, "Delete", "DELETE", "<long>2</long>", 11) + Group(11, "Deleted", "DO_NOTHING");
            var steps = new List<string>();
            ActionPerformer performer = Scan(rules, p =>
            {
                p.NotificationMediator.ActionStarted += step => steps.Add("+" + step);
                p.NotificationMediator.ActionFinished += step => steps.Add("-" + step);
                p.NotificationMediator.ActionStarted += step => { if (step == ActionStep.SCANNING_FOR_SYSTEM_INFOS) p.Abort(); };
            });
            Assert.Empty(_results.GetRegistryStates("Delete"));
            Assert.Equal(new[] { "+COMPLETE_PROCESS", "+SCANNING_FOR_SYSTEM_INFOS" }, steps.Take(2));
            Assert.Equal("-COMPLETE_PROCESS", steps.Last());

            var percents = new List<int>();
            performer.NotificationMediator.DeletingData += (sender, e) => percents.Add(e.PercentDone);
            FileState[] states = { AddFileState(performer, "Delete", "1.txt"), AddFileState(performer, "Delete", "2.txt"), AddFileState(performer, "Delete", "3.txt") };
            performer.NotificationMediator.Abort = true;
            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.NORMAL);
            Assert.All(states, state => Assert.True(File.Exists(state.FileName)));
            Assert.Empty(percents);

            performer.NotificationMediator.Abort = false;
            performer.ExecuteGroupWithName(_sync, "Delete", DeleteMethods.NORMAL);
            Assert.Equal(new[] { 33, 66, 100 }, percents);
            Assert.All(states, state => Assert.False(File.Exists(state.FileName)));
        }
    }
}
