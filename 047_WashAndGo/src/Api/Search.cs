using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Perform;
using NorneZa;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Api
{
    /// <summary>
    /// One scan of the computer for the traces that the cleaning rules describe, on a thread of its
    /// own. Its results are the tree of the applications the traces belong to and the counts; a backup
    /// and a cleaning are made from it.
    /// </summary>
    public class Search
    {
        public const string SEARCH = "SEARCH";

        private static readonly Dictionary<string, IResultTreeNode> AllSoftwares = new Dictionary<string, IResultTreeNode>();

        private readonly string _applicationName;
        private WgoResults _results;

        public Search(ErrorHandler errorHandler, string applicationName, object shredderLock, bool german)
        {
            ErrorHandler = errorHandler;
            _applicationName = applicationName;
            SyncLock = shredderLock;
            German = german;
            ResultsTree = CreateRoot();
        }

        public event EventHandler Started;
        public event EventHandler StatusChanged;
        public event EventHandler Finished;

        /// <summary>The rules file that 031_ChuckCore ships beside the program.</summary>
        internal static string RulesPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules", "Rules.xml");

        internal ErrorHandler ErrorHandler { get; }
        internal object SyncLock { get; }
        internal bool German { get; }

        public StatusTypes Status { get; private set; } = StatusTypes.NotStarted;

        /// <summary>Whether the rules are loaded and the scan itself runs.</summary>
        public bool IsInitialized { get; private set; }

        /// <summary>Parts of paths and registry keys that the search passes over.</summary>
        public string[] SearchExceptions { get; set; } = new string[0];

        /// <summary>Applications left out of this search only (running browsers and mail programs).</summary>
        public List<long> TemporaryBlacklistedIds { get; } = new List<long>();

        public bool ScanRegistry { get; set; } = true;

        /// <summary>Scans the drives in memory only, for short searches of a few applications.</summary>
        public bool QuickSearch { get; set; }

        /// <summary>When set, only these applications are searched.</summary>
        public List<IResultTreeNode> OnlySearchTheseApplications { get; set; }

        /// <summary>A root whose SEARCH node holds the applications with traces found.</summary>
        public IResultTreeNode ResultsTree { get; private set; }

        public ActionPerformer ActionPerformer { get; private set; }

        public long NumberOfFilesAndDirsSavedInTheDatabase { get; private set; }
        public long NumberOfFilesAndDirsToBeDeletedOrChanged { get; private set; }
        public long NumberOfRegisryKeysToBeDeletedOrChanged { get; private set; }
        public long NumberOfFilesAndDirsAndRegisryKeysToBeDeletedOrChanged => NumberOfFilesAndDirsToBeDeletedOrChanged + NumberOfRegisryKeysToBeDeletedOrChanged;
        public long NumberOfTraces => NumberOfFilesAndDirsAndRegisryKeysToBeDeletedOrChanged;

        /// <summary>Megabytes of the files and folders found.</summary>
        public double SizeOfAllTracesThatWillBeDeletedPermanently { get; private set; }

        public string CurrentlyScannedApplicationName => ActionPerformer?.NotificationMediator.ScanStatus.ApplicationName;

        public string CurrentFilesystemOrRegistrySearchLocation => ActionPerformer?.NotificationMediator.ScanStatus.AdditionalInfo;

        /// <summary>
        /// The tree of all applications the rules know; loaded once for each program name.
        /// </summary>
        public static IResultTreeNode GetAllSoftwares(string applicationName, ErrorHandler errorHandler)
        {
            lock (AllSoftwares)
            {
                IResultTreeNode tree;
                if (!AllSoftwares.TryGetValue(applicationName, out tree))
                {
                    var performer = new ActionPerformer(errorHandler, RulesPath, applicationName);
                    var root = CreateRoot();
                    var search = (ResultTreeNode)root.GetChildNodeWithName(SEARCH);
                    foreach (CCategoryPattern category in performer.Patterns.OfType<CCategoryPattern>().Where(c => c.ParentCategory == null))
                        search.Add(CategoryNode(category, true));
                    tree = root;
                    AllSoftwares[applicationName] = tree;
                }
                return tree;
            }
        }

        /// <summary>
        /// The applications and categories of a tree by their ids.
        /// </summary>
        public static Dictionary<long, IResultTreeNode> GetAllApplicationsInDictionary(IResultTreeNode tree)
        {
            var dictionary = new Dictionary<long, IResultTreeNode>();
            foreach (IResultTreeNode node in tree.GetAllSubnodesOfType(ResultTreeNodeType.Software)
                         .Concat(tree.GetAllSubnodesOfType(ResultTreeNodeType.Category)))
            {
                if (!dictionary.ContainsKey(node.Id))
                    dictionary.Add(node.Id, node);
            }
            return dictionary;
        }

        public void Start()
        {
            Start(ThreadPriority.Normal);
        }

        public void Start(ThreadPriority priority)
        {
            new Thread(Run) { IsBackground = true, Priority = priority }.Start();
        }

        public Backup CreateBackup()
        {
            return new Backup(this);
        }

        /// <summary>A cleaning without a backup.</summary>
        public Cleaner CreateClean(Shredder.Shredder.DeleteMethods deleteMethod, ProtocolsType protocolsType, bool german)
        {
            return new Cleaner(this, null, deleteMethod, protocolsType, german);
        }

        public void ResetAllBlackListedIds()
        {
            Settings.Current.BlacklistedIds.Clear();
            TemporaryBlacklistedIds.Clear();
        }

        private void Run()
        {
            Status = StatusTypes.Processing;
            Started?.Invoke(this, EventArgs.Empty);
            OnStatusChanged();
            try
            {
                ActionPerformer = new ActionPerformer(ErrorHandler, RulesPath, _applicationName, false, SearchExceptions.ToList(),
                    OnlySearchTheseApplications?.Select(node => node.Id).ToList());
                ActionPerformer.UseMemoryDatabaseWhenScanningDrives = QuickSearch;
                CleanerNotificationsMediator mediator = ActionPerformer.NotificationMediator;
                mediator.InvokeEventsSynchronus = true;
                mediator.ActionStarted += step => OnStatusChanged();
                mediator.ActionFinished += step => OnStatusChanged();
                mediator.NumberFilesScannedChanged += (sender, e) =>
                {
                    NumberOfFilesAndDirsSavedInTheDatabase = e.NumberOfFilesScanned;
                    OnStatusChanged();
                };
                mediator.WashAndGoResultsCreated += results => _results = results;
                IsInitialized = true;
                OnStatusChanged();
                ActionPerformer.Execute(SyncLock, IgnoredPatternIds());
            }
            catch (Exception ex)
            {
                ErrorHandler.LogException("Search failed", ex);
            }
            List<AbstractState> states = States();
            NumberOfFilesAndDirsToBeDeletedOrChanged = states.Count(state => state is FileState || state is DirectoryState || state is FileContentState);
            NumberOfRegisryKeysToBeDeletedOrChanged = states.Count(state => state is RegistryKeyState || state is RegistryDataState);
            SizeOfAllTracesThatWillBeDeletedPermanently = states.OfType<DiskDataState>().Sum(state => state.Size) / 1048576.0;
            ResultsTree = BuildTree(states);
            Status = StatusTypes.Finished;
            OnStatusChanged();
            Finished?.Invoke(this, EventArgs.Empty);
        }

        private void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The traces the scan found, each once.</summary>
        internal List<AbstractState> States()
        {
            Dictionary<long, bool> ignored = IgnoredPatternIds();
            return _results == null
                ? new List<AbstractState>()
                : _results.GetAllStatesForGroup(null).Distinct().Where(state => IsTrace(state) && !IsLeftOut(state, ignored)).ToList();
        }

        /// <summary>
        /// A registry data state is the change a rule makes to the values its key rule found, not a
        /// trace of its own.
        /// </summary>
        internal static bool IsTrace(AbstractState state)
        {
            return !(state is RegistryDataState);
        }

        /// <summary>
        /// Whether a state belongs to a rule left out; a registry data state goes with its key rule,
        /// which the engine doesn't ask.
        /// </summary>
        internal static bool IsLeftOut(AbstractState state, IDictionary<long, bool> ignored)
        {
            var data = state as RegistryDataState;
            if (data != null)
                return data.RegistryDataPattern?.ParentRegistryKey?.IsBlacklisted(ignored) == true;
            return state.IsBlacklisted(ignored);
        }

        /// <summary>
        /// The rules left out: the applications and categories the user left out, with all categories
        /// below them, and the registry rules when the registry isn't scanned.
        /// </summary>
        internal Dictionary<long, bool> IgnoredPatternIds()
        {
            var ignored = new Dictionary<long, bool>();
            List<CPattern> patterns = ActionPerformer?.Patterns ?? new List<CPattern>();
            var ids = new HashSet<long>(Settings.Current.BlacklistedIds.Concat(TemporaryBlacklistedIds));
            foreach (CCategoryPattern category in patterns.OfType<CCategoryPattern>().Where(c => ids.Contains(c.Id)))
            {
                ignored[category.Id] = true;
                foreach (CCategoryPattern child in category.RecursivelyGetChildCategories())
                    ignored[child.Id] = true;
            }
            if (!ScanRegistry)
            {
                foreach (CRegistryPattern registry in patterns.OfType<CRegistryPattern>())
                    ignored[registry.Id] = true;
            }
            return ignored;
        }

        private static ResultTreeNode CreateRoot()
        {
            var root = new ResultTreeNode(0, "ROOT", ResultTreeNodeType.Root);
            root.Add(new ResultTreeNode(0, SEARCH, ResultTreeNodeType.Root));
            return root;
        }

        private static ResultTreeNode CategoryNode(CCategoryPattern category, bool withChildren)
        {
            Uri image = string.IsNullOrEmpty(category.ImageName)
                ? null
                : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", category.ImageName));
            var node = new ResultTreeNode(category.Id, category.Name,
                category.ParentCategory == null ? ResultTreeNodeType.Software : ResultTreeNodeType.Category, image);
            if (withChildren && category.ChildCategories != null)
            {
                foreach (CCategoryPattern child in category.ChildCategories)
                    node.Add(CategoryNode(child, true));
            }
            return node;
        }

        /// <summary>
        /// Hangs each trace below its category, and each category below its application.
        /// </summary>
        private static IResultTreeNode BuildTree(IEnumerable<AbstractState> states)
        {
            ResultTreeNode root = CreateRoot();
            var search = (ResultTreeNode)root.GetChildNodeWithName(SEARCH);
            var nodes = new Dictionary<long, ResultTreeNode>();
            foreach (AbstractState state in states)
            {
                CCategoryPattern category = CategoryOf(state);
                ResultTreeNode parent = category == null
                    ? Node(nodes, search, state.Pattern.Id, () => new ResultTreeNode(state.Pattern.Id, state.Pattern.Name, ResultTreeNodeType.Software))
                    : CategoryPath(nodes, search, category);
                parent.Add(TraceNode(state));
            }
            return root;
        }

        private static ResultTreeNode CategoryPath(Dictionary<long, ResultTreeNode> nodes, ResultTreeNode search, CCategoryPattern category)
        {
            ResultTreeNode parent = category.ParentCategory == null ? search : CategoryPath(nodes, search, category.ParentCategory);
            return Node(nodes, parent, category.Id, () => CategoryNode(category, false));
        }

        private static ResultTreeNode Node(Dictionary<long, ResultTreeNode> nodes, ResultTreeNode parent, long id, Func<ResultTreeNode> create)
        {
            ResultTreeNode node;
            if (!nodes.TryGetValue(id, out node))
            {
                node = create();
                nodes[id] = node;
                parent.Add(node);
            }
            return node;
        }

        private static ResultTreeNode TraceNode(AbstractState state)
        {
            var file = state as FileState;
            if (file != null)
                return new ResultTreeNode(0, file.FileName, ResultTreeNodeType.ExecutableFile, null, file.Size);
            var directory = state as DirectoryState;
            if (directory != null)
                return new ResultTreeNode(0, directory.Path, ResultTreeNodeType.Directory, null, directory.Size);
            var content = state as FileContentState;
            if (content != null)
                return new ResultTreeNode(0, content.FileState.FileName, ResultTreeNodeType.ExecutableFile, null, content.Size);
            return new ResultTreeNode(0, Describe(state), ResultTreeNodeType.RegistryKey);
        }

        /// <summary>The path of a file or folder trace; the key and value of a registry trace.</summary>
        internal static string Describe(AbstractState state)
        {
            var disk = state as DiskDataState;
            if (disk != null)
                return disk.GetName();
            return state is RegistryKeyState ? state.ToString() : state.GetSimpleName();
        }

        internal static CCategoryPattern CategoryOf(AbstractState state)
        {
            var file = state as FileState;
            if (file != null)
                return file.FilePattern?.ParentDirectories?.Select(directory => directory.Category).FirstOrDefault(category => category != null);
            var directoryState = state as DirectoryState;
            if (directoryState != null)
                return directoryState.DirectoryPattern?.Category;
            var key = state as RegistryKeyState;
            if (key != null)
                return key.RegistryKeyPattern?.Category;
            var data = state as RegistryDataState;
            if (data != null)
                return data.RegistryDataPattern?.ParentRegistryKey?.Category;
            var content = state as FileContentState;
            return content == null ? null : CategoryOf(content.FileState);
        }
    }
}
