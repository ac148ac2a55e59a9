using System.Collections.Generic;

namespace FusionLogic.Filter
{
    /// <summary>
    /// The file name endings the media filter keeps, compared ignoring case.
    /// </summary>
    public static class FilterList
    {
        public static readonly List<string> AUDIOS_VIDEOS = new List<string>
        {
            ".mp3", ".wav", ".wma", ".flac", ".aac", ".ogg", ".m4a",
            ".mp4", ".m4v", ".avi", ".mkv", ".wmv", ".mov", ".mpg", ".mpeg", ".flv", ".3gp"
        };

        public static readonly List<string> IMAGES = new List<string>
        {
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".raw", ".psd"
        };

        public static readonly List<string> DOCUMENTS = new List<string>
        {
            ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".odt", ".ods", ".odp", ".rtf", ".txt"
        };
    }
}
