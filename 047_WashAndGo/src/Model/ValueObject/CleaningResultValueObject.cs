/*
 * Plain data holder for a trace count, a size and a size open till restart.
 */
namespace WashAndGo.Model.ValueObject
{
    public class CleaningResultValueObject
    {
        public long Traces { get; set; }
        public double Size { get; set; }
        public double SizeOpenTillRestart { get; set; }
    }
}
