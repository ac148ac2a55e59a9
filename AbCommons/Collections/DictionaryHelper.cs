using System.Collections.Generic;

namespace AbCommons.Collections
{
    public static class DictionaryHelper
    {
        /// <summary>
        /// Turns command-line arguments into a dictionary: an expected key takes the argument after it as its
        /// value; every other argument is a key with an empty value.
        /// </summary>
        public static Dictionary<string, string> CommandLineArgsToDictionary(string[] args, List<string> keysWithValue)
        {
            var result = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (keysWithValue.Contains(args[i]) && i + 1 < args.Length)
                {
                    result[args[i]] = args[++i];
                }
                else
                {
                    result[args[i]] = string.Empty;
                }
            }
            return result;
        }
    }
}
