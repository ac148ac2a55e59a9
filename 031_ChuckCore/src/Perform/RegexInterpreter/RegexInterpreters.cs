using System.IO;
using System.Text.RegularExpressions;
using ChuckCore.Model;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;
using EmailCleaner;

namespace ChuckCore.Perform.RegexInterpreter
{
    /// <summary>
    /// The interpreter of a content pattern's RegexType, and the text it works on: the file's text
    /// for a regular expression; for a mail cleaner the pattern's ContentRegex, which names the box
    /// (SENT_BOX, TRASH_BOX, JUNK_BOX). Other types have no interpreter here.
    /// </summary>
    internal static class RegexInterpreters
    {
        public static IRegexInterpreter Create(CFileContentPattern pattern)
        {
            switch (pattern.RegexType)
            {
                case RegexFileInterpreterType.REGULAR_EXPRESSION:
                    return new RegularExpressionInterpreter(pattern);
                case RegexFileInterpreterType.EMAIL_THUNDERBIRD_CLEANER:
                    return new EmailRegexInterpreter(EmailClients.THUNDERBIRD);
                case RegexFileInterpreterType.EMAIL_OUTLOOK_CLEANER:
                    return new EmailRegexInterpreter(EmailClients.OUTLOOK);
                default:
                    return null;
            }
        }

        public static string ReadContent(CFileContentPattern pattern, FileState fileState)
        {
            return pattern.RegexType == RegexFileInterpreterType.REGULAR_EXPRESSION ? File.ReadAllText(fileState.FileName) : pattern.ContentRegex;
        }
    }

    /// <summary>
    /// Matches ContentRegex in a text; the replacement takes the place of the whole match, or of the
    /// group ContentRegexReplacedGroup names when it is not -1.
    /// </summary>
    internal class RegularExpressionInterpreter : IRegexInterpreter
    {
        private readonly CFileContentPattern _pattern;
        private readonly Regex _regex;

        public RegularExpressionInterpreter(CFileContentPattern pattern)
        {
            _pattern = pattern;
            _regex = new Regex(pattern.ContentRegex, RegexOptions.Multiline);
        }

        public string GetReplacedText(string text)
        {
            string replacement = _pattern.ContentRegexReplacement ?? "";
            int group = _pattern.ContentRegexReplacedGroup;
            if (group < 0)
                return _regex.Replace(text, replacement);
            return _regex.Replace(text, match => match.Value.Substring(0, match.Groups[group].Index - match.Index) + replacement
                + match.Value.Substring(match.Groups[group].Index - match.Index + match.Groups[group].Length));
        }

        public bool IsMatch(string content)
        {
            return _regex.IsMatch(content);
        }

        public int GetEntriesCount(string content = null)
        {
            return content == null ? 0 : _regex.Matches(content).Count;
        }

        public long GetDataSize(string content)
        {
            long size = 0;
            foreach (Match match in _regex.Matches(content))
                size += match.Length;
            return size;
        }
    }
}
