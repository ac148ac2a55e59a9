using System;
using AbLog.Interfaces;
using Talteto.Converter.Commons.Models;
using Talteto.Converter.Commons.Naming;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Commons.Interfaces
{
    /// <summary>
    /// Converts a song's file into the converter's format.
    /// </summary>
    public interface ISongConverter
    {
        Guid Id { get; }

        /// <summary>The extension of the files it writes (".mp3").</summary>
        string FileExtension { get; }

        NamingScheme CurrentNamingScheme { get; set; }

        SongConversionQuality CurrentSongConversionQuality { get; set; }

        /// <summary>Takes the settings that GetSerializedSettings gave; empty settings keep the current ones.</summary>
        void Init(IAbLog log, string settings);

        SerializedConverterSettings GetSerializedSettings();

        /// <summary>
        /// Writes the converted song into the target folder, named by the naming scheme, and returns it;
        /// progress goes from 0 to 100.
        /// </summary>
        Song Convert(Song song, string targetFolder, string workFolder, Action<double> progress);
    }
}
