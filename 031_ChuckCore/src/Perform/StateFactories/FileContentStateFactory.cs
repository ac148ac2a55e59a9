using System;
using System.Collections.Generic;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform.RegexInterpreter;

namespace ChuckCore.Perform.StateFactories
{
    /// <summary>
    /// Looks into the files that the content pattern's parent file pattern found and makes a state
    /// for each whose content matches (or, when inverted, doesn't), counting the matched entries and
    /// their size. A file that can't be read is reported through ThreadException.
    /// </summary>
    internal class FileContentStateFactory : StateFactory<CFileContentPattern, FileContentState>
    {
        private readonly List<FileState> _fileStates;

        public FileContentStateFactory(CFileContentPattern pattern, List<FileState> fileStates) : base(pattern)
        {
            _fileStates = fileStates;
        }

        internal override void ExecuteScanForPattern()
        {
            InvokeScanStarted();
            IRegexInterpreter interpreter = RegexInterpreters.Create(Pattern);
            if (interpreter != null)
            {
                foreach (FileState fileState in _fileStates.ToArray())
                {
                    if (fileState.FilePattern == null || fileState.FilePattern.Id != Pattern.ParentFilePatternId)
                        continue;
                    try
                    {
                        string content = RegexInterpreters.ReadContent(Pattern, fileState);
                        if (interpreter.IsMatch(content) != Pattern.InvertRegex)
                            AddState(new FileContentState(Pattern, fileState, interpreter.GetEntriesCount(content), interpreter.GetDataSize(content)));
                    }
                    catch (Exception e)
                    {
                        InvokeThreadException(new ThreadExceptionEventArgs(e));
                    }
                }
            }
            InvokeScanFinished();
        }
    }
}
