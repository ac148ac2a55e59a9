/*
 * Holds a running total of savings as a long.
 */
namespace FileFusion.Model {
    public class History {
        public long TotalSavings { get; set; }
    }
}
