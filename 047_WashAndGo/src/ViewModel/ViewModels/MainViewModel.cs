using AbCommons.ViewModels;
using ChuckCore.Perform;
using WashAndGo.Model.ValueObject;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// Where the search and cleaning stand: the step, the progress and the counts found.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private WAndGoState _currentState;
        private bool _hasProgressPercentage;
        private int _actualProgressPercentage;
        private string _registryTraces;
        private string _fileTraces;
        private ActionStep? _currentAction;
        private string _currentDetailedAction;
        private long _filesInDatabase;
        private string _traceSize;
        private CleaningResultValueObject _cleaningResult;

        public WAndGoState CurrentState { get => _currentState; set => SetProperty(ref _currentState, value); }

        public bool HasProgressPercentage { get => _hasProgressPercentage; set => SetProperty(ref _hasProgressPercentage, value); }

        public int ActualProgressPercentage { get => _actualProgressPercentage; set => SetProperty(ref _actualProgressPercentage, value); }

        public string RegistryTraces { get => _registryTraces; set => SetProperty(ref _registryTraces, value); }

        public string FileTraces { get => _fileTraces; set => SetProperty(ref _fileTraces, value); }

        public ActionStep? CurrentAction { get => _currentAction; set => SetProperty(ref _currentAction, value); }

        public string CurrentDetailedAction { get => _currentDetailedAction; set => SetProperty(ref _currentDetailedAction, value); }

        public long FilesInDatabase { get => _filesInDatabase; set => SetProperty(ref _filesInDatabase, value); }

        public string TraceSize { get => _traceSize; set => SetProperty(ref _traceSize, value); }

        public CleaningResultValueObject CleaningResult { get => _cleaningResult; set => SetProperty(ref _cleaningResult, value); }
    }
}
