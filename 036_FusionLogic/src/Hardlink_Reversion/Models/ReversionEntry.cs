using System.Collections.Generic;

namespace FusionLogic.Hardlink_Reversion.Models
{
    /// <summary>
    /// One merge: the source file that was kept and the former duplicates that became its hard links.
    /// </summary>
    public class ReversionEntry
    {
        public string SourceFile { get; set; }

        public List<string> References { get; set; } = new List<string>();
    }
}
