/*
 * Describes a group of file extensions with a display name and an icon, and provides the built-in
 * groups (Word, Excel, PowerPoint, graphics, video, music, mail) that the backup wizard offers.
 * Each factory builds a fresh instance with Save false, a localized name from App.CurrentLanguage
 * and a pack URI icon. Create builds user-defined groups with a generic icon. Two instances count
 * as equal when their extension lists, joined in order, are the same text; Equals and GetHashCode
 * both rely on ToString for this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Backup
{
    public class FileType
    {
        /// <summary>
        /// Exact, case-sensitive match: true if any extension of the group appears as an element of
        /// value, so ".DOC" does not match ".doc".
        /// </summary>
        public static bool IsFileType(List<string> value, FileType filetype)
        {
            return filetype.Identifiers.Any(str => value.IndexOf(str) != -1);
        }

        public static FileType GetWord()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Word;
            fileType.Identifiers = new string[]{ 
                ".doc", ".dot", ".docx", ".docm", ".dotx", ".dotm",
                ".odt", ".ott", ".oth", ".odm",
                ".sxw", ".stw", ".sxg"
            };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/word.png";
            return fileType;
        }

        public static FileType GetExcel()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Excel;
            fileType.Identifiers = new string[]{ 
                ".xlsx", ".xlsm", ".xlsb", ".xlam", ".xltx", ".xlk", ".xll", ".xls", ".xla", ".xlt",
                ".ods", ".ots",
                ".sxc", ".stc"
            };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/excel.png";
            return fileType;
        }

        public static FileType GetPowerpoint()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Powerpoint;
            fileType.Identifiers = new string[]{ 
                ".ppt", ".pptx", ".pptm", ".pps", ".ppsx", ".ppz", ".ppa", ".ppax", ".pot", ".potx", ".potm",
                ".odp", ".odg", ".otp", 
                ".sxi", ".sti"
            };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/powerpoint.png";
            return fileType;
        }

        public static FileType GetGraphics()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Graphics;
            fileType.Identifiers = new string[]{ 
                ".bmp", ".bw", ".cut", ".dcx", ".dib", ".emf", ".eps", ".epi",
                ".gif", ".hp", ".hpgl", ".iff", ".img", ".jpc", ".jpeg", ".jpg",
                ".pal", ".pbm", ".pcx", ".pgm", ".plt", ".png", ".ppm", ".ras",
                ".rgb", ".rgba", ".rle", ".sgi", ".sld", ".sun", ".tga", ".tiff",
                ".wmf", ".xwd" };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/photo.png";
            return fileType;
        }

        public static FileType GetVideos()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Videos;
            fileType.Identifiers = new string[]{ 
                ".wmv", ".mpg", ".mp4", ".avi", ".mov", ".flv", ".swf", ".rm" };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/video.png";
            return fileType;
        }

        public static FileType GetMusic()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Music;
            fileType.Identifiers = new string[]{ 
                ".wma", ".mp3", ".ogg", ".flac" };
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/musik.png";
            return fileType;
        }


        public static FileType GetMail()
        {
            FileType fileType = new FileType();
            fileType.Save = false;
            fileType.Name = App.CurrentLanguage.FileTypes_Mail;
            fileType.Identifiers = new string[]{ 
                ".pst", ".eml"};
            fileType.Icon = "pack://application:,,,/resources/icons/plan/what/email.png";
            return fileType;
        }

        public string Icon{get;set;}

        /// <summary>
        /// Each read creates a new BitmapImage from the Icon URI.
        /// </summary>
        public BitmapImage BitmapImageIcon { get { return new BitmapImage(new Uri(Icon)); } }

        /// <summary>
        /// Save is left out of XML serialization, so stored groups come back with Save false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Save { get; set; }
        public string Name { get; set; }
        public string[] Identifiers { get; set; }

        /// <summary>
        /// Create is the only factory here that takes the Save flag from the caller.
        /// </summary>
        public static FileType Create(bool save, string name, string[] identifiers)
        {

            return new FileType()
            {
                Save = save,
                Name = name,
                Identifiers = identifiers,
                Icon = "pack://application:,,,/resources/icons/plan/what/files_big.png"
            };
        }

        /// <summary>
        /// Joins the extensions with no separator; for example, the music group gives
        /// ".wma.mp3.ogg.flac".
        /// </summary>
        public override string ToString()
        {
            return Identifiers.Aggregate(string.Empty, (current, identifier) => current + identifier);
        }

        /// <summary>
        /// For FileType arguments, equality depends only on the extension list in order; name, icon
        /// and Save are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FileType)
                return this.ToString().Equals((obj as FileType).ToString());
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
