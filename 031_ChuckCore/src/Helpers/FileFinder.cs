using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ChuckCore.Helpers
{
    /// <summary>
    /// Searches the file system directly, within a time budget, for the files matching a name
    /// pattern in the directories matching a path pattern; '*' and '%' match any run of characters
    /// within one path segment. Past the budget it stops and returns what it found so far.
    /// </summary>
    public class FileFinder
    {
        private readonly long _timeoutInMs;
        private DateTime _deadline;

        public FileFinder(long timeoutInMs)
        {
            _timeoutInMs = timeoutInMs;
        }

        public bool TimeoutReached { get; private set; }

        public IEnumerable<FileInfo> FindFiles(string directoryPattern, string fileNamePattern)
        {
            TimeoutReached = false;
            _deadline = DateTime.Now.AddMilliseconds(_timeoutInMs);
            var result = new List<FileInfo>();
            string[] segments = directoryPattern.Replace('/', '\\').Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
                return result;
            // The first segment is the root: a drive such as "c:", or empty for a path starting with '\'.
            string root = directoryPattern.StartsWith("\\") || directoryPattern.StartsWith("/") ? "\\" : segments[0] + "\\";
            Search(new DirectoryInfo(root), segments, root == "\\" ? 0 : 1, ToRegex(fileNamePattern), result);
            return result;
        }

        private void Search(DirectoryInfo directory, string[] segments, int level, Regex fileName, List<FileInfo> result)
        {
            if (DateTime.Now > _deadline)
            {
                TimeoutReached = true;
                return;
            }
            try
            {
                if (level == segments.Length)
                {
                    result.AddRange(directory.GetFiles().Where(file => fileName.IsMatch(file.Name)));
                    return;
                }
                string segment = segments[level];
                if (segment.IndexOfAny(new[] { '*', '%' }) < 0)
                {
                    var next = new DirectoryInfo(Path.Combine(directory.FullName, segment));
                    if (next.Exists)
                        Search(next, segments, level + 1, fileName, result);
                    return;
                }
                Regex name = ToRegex(segment);
                foreach (DirectoryInfo next in directory.GetDirectories().Where(d => name.IsMatch(d.Name)))
                    Search(next, segments, level + 1, fileName, result);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
                // An unreadable folder is left out.
            }
        }

        private static Regex ToRegex(string wildcard)
        {
            return new Regex("^" + Regex.Escape(wildcard).Replace("\\*", ".*").Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
        }
    }
}
