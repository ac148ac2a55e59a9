namespace Talteto.Radio.Indexing
{
    /// <summary>
    /// The file a cue sheet's tracks are in, and its type ("MP3", "WAVE").
    /// </summary>
    public class AudioFile
    {
        public AudioFile(string filename, string fileType)
        {
            Filename = filename;
            FileType = fileType;
        }

        public string Filename { get; }

        public string FileType { get; }
    }
}
