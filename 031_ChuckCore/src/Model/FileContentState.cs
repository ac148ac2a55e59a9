/*
 * Represents matched content found inside a file and reshapes its owning FileState around it. The
 * constructor adds a positive content size to the file and sets the file's entry count to zero so
 * entries are counted here instead. It also renames the file after the content pattern, so both
 * fileState and the pattern must be non-null.
 */
using System;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    public class FileContentState : AbstractState, ICountableEntriesState
    {
        private readonly int _numberOfCountableEntries;
        public long NumberOfCountableEntries
        {
            get { return this._numberOfCountableEntries; }
        }

        public FileState FileState { get; private set; }
        public CPattern FileContentPattern { get; private set; }

        private string _simpleName;


        public FileContentState(CPattern fileContentPattern,FileState fileState, int numberOfCountableEntries, long fileConetentSize)
        {
            this.FileContentPattern = fileContentPattern;
            this.FileState = fileState;

            // Only positive sizes are added; several content states on one file accumulate, and
            // each assignment also replaces the file's Size.
            if (fileConetentSize > 0)
            {
                this.FileState.FileContentSize += fileConetentSize;
            }
            this.Size = fileConetentSize;

            this._numberOfCountableEntries = numberOfCountableEntries;
            this.FileState.NumberOfCountableEntries = 0;
            this.FileState.FileOverrideName = fileContentPattern.Name;

            // Read after the override is set, so this is the pattern name unless that name was
            // empty, in which case the file path or URI is used.
            this._simpleName = fileState.GetSimpleName();

            // For the three mailbox names the text becomes, for 4 entries, %EML_FILE% 4
            // %EMAILS_DELETED%.
            if (_simpleName.Equals("TRASH_BOX")) //small hack (override of names)
            {
                _simpleName = "%EML_FILE% " + numberOfCountableEntries + " %EMAILS_DELETED%";
            }

            if (_simpleName.Equals("JUNK_BOX"))
            {
                _simpleName = "%EML_FILE% " + numberOfCountableEntries + " %EMAILS_DELETED%";
            }

            if (_simpleName.Equals("SENT_BOX"))
            {
                _simpleName = "%EML_FILE% " + numberOfCountableEntries + " %EMAILS_DELETED%";
            }
        }
        
        public override CPattern Pattern
        {
            get { return FileContentPattern;}
        }

        public long Size { get; private set; }

        public override string GetSimpleName()
        {
            return this._simpleName;
        }

        public override bool IsBlacklisted(System.Collections.Generic.IDictionary<long, bool> ignoredPatternIds)
        {
            // Blacklisting follows the file's pattern, not the content pattern.
            return this.FileState.IsBlacklisted(ignoredPatternIds);
        }
    }
}
