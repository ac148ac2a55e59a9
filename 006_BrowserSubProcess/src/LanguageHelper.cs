using AbFlexTrans;

namespace BrowserSubProcess {
    /// <summary>
    /// The tab process's texts, from the language files in "lang" beside the program: the user's language, else English.
    /// </summary>
    public static class LanguageHelper {
        private static readonly LanguageInfo language = new AbFlexTrans.AbFlexTrans().GetBestLanguageAutoGuess();

        /// <summary>The text of the key; the key itself when no language has it.</summary>
        public static string g(string key) {
            return language == null ? key : language.GetEntry(key);
        }
    }
}
