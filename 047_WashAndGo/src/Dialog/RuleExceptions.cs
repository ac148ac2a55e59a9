using System.Linq;
using WashAndGo.Api;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// The default exceptions, which cleaning leaves out until the user picks them: the downloads
    /// folder, whose files are the user's own (InitQuestions asks for it); and the problematic rules,
    /// which every search leaves out.
    /// </summary>
    public class RuleExceptions
    {
        private static readonly long[] ExceptionIds = { 636289894816788481 };

        /// <summary>None of the shipped rules is problematic.</summary>
        private static readonly long[] ProblematicRuleIds = { };

        private readonly Search _search;

        public RuleExceptions(Search search)
        {
            _search = search;
        }

        /// <summary>Leaves the exceptions out of cleaning.</summary>
        public void setExceptions()
        {
            foreach (long id in ExceptionIds.Where(id => !Api.Settings.Current.BlacklistedIds.Contains(id)))
                Api.Settings.Current.BlacklistedIds.Add(id);
        }

        /// <summary>
        /// After an update the exceptions are left out again; with resetUserChoices the other
        /// applications the user left out are cleaned again too.
        /// </summary>
        public void DisableRuleExceptionsAfterUpdate(bool resetUserChoices)
        {
            if (resetUserChoices)
                Api.Settings.Current.BlacklistedIds.Clear();
            setExceptions();
        }

        /// <summary>Leaves the problematic rules out of the running search.</summary>
        public void DisableProblematicRules()
        {
            foreach (long id in ProblematicRuleIds.Where(id => !_search.TemporaryBlacklistedIds.Contains(id)))
                _search.TemporaryBlacklistedIds.Add(id);
        }
    }
}
