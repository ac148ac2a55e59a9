using System;
using System.Collections.Generic;
using System.IO;
using ChuckCore.Model;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform.RegexInterpreter;

namespace ChuckCore.Perform.ActionSteps
{
    /// <summary>
    /// Replaces the matched content of every content state of a group whose pattern asks for
    /// REPLACE_REGEXES: a regular expression's matches in the file, or a mail box through its
    /// cleaner. A content state and its file state count as changed, as not changed on a failure,
    /// or as not changeable; other states of the group too are not changeable.
    /// </summary>
    internal class FileContentReplacementAction : IActionStep
    {
        public delegate void ChangingFileContentDelegate(FileContentState fileContent, long offset);

        public event ChangingFileContentDelegate ChangingFileContent;

        private readonly CGroup _group;

        public FileContentReplacementAction(CGroup group)
        {
            _group = group;
        }

        public List<AbstractState> SuccessfullyChangedFiles { get; } = new List<AbstractState>();
        public List<AbstractState> UnsuccessfullyChangedFiles { get; } = new List<AbstractState>();
        public List<AbstractState> NotChangableStates { get; } = new List<AbstractState>();

        public void DoAction()
        {
            long offset = 0;
            var contentStates = _group.States.GetListOfType<FileContentState>();
            foreach (FileContentState state in contentStates)
            {
                var pattern = (CFileContentPattern)state.FileContentPattern;
                IRegexInterpreter interpreter = RegexInterpreters.Create(pattern);
                if (pattern.ReplaceRegexAction != Model.Enums.Action.REPLACE_REGEXES || interpreter == null)
                {
                    NotChangableStates.Add(state);
                    continue;
                }
                offset += state.NumberOfCountableEntries;
                ChangingFileContent?.Invoke(state, offset);
                try
                {
                    string replaced = interpreter.GetReplacedText(RegexInterpreters.ReadContent(pattern, state.FileState));
                    if (pattern.RegexType == RegexFileInterpreterType.REGULAR_EXPRESSION)
                        File.WriteAllText(state.FileState.FileName, replaced);
                    SuccessfullyChangedFiles.Add(state);
                    SuccessfullyChangedFiles.Add(state.FileState);
                }
                catch (Exception e)
                {
                    ActionPerformer.Log.LogException("Can't change the content of " + state.FileState.FileName, e);
                    UnsuccessfullyChangedFiles.Add(state);
                    UnsuccessfullyChangedFiles.Add(state.FileState);
                }
            }
            foreach (AbstractState state in _group.States.GetCopyOfElements())
                if (!(state is FileContentState) && !SuccessfullyChangedFiles.Contains(state) && !UnsuccessfullyChangedFiles.Contains(state))
                    NotChangableStates.Add(state);
        }
    }
}
