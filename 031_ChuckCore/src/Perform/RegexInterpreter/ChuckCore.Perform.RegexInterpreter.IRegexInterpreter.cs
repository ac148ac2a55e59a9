namespace ChuckCore.Perform.RegexInterpreter {
    public interface IRegexInterpreter {
        string GetReplacedText(string text);
        bool IsMatch(string content);
        /// <summary>
        /// Gets the entries count.
        /// </summary>
        /// <param name="content">It is possible to calculate the entries count on the fly and do not use the previous parsed content.
        /// </param>
        int GetEntriesCount(string content=null);
        long GetDataSize(string content);
    }
}
