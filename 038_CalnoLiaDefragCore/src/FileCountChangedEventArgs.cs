/*
 * Wraps a file count given as text in a private field.
 */
namespace CalnoLia.DefragCore
{
    public class FileCountChangedEventArgs
    {
        private string filesCount;

        public FileCountChangedEventArgs(string filesCount)
        {
            this.filesCount = filesCount;
        }
    }
}
