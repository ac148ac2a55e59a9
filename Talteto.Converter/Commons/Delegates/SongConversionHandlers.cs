using System;
using Talteto.Converter.Commons.Models;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Commons.Delegates
{
    public delegate void SongConversionHandler(SongConversionItem songConversionItem);

    public delegate void SongConversionProgressHandler(SongConversionProgressArgs args);

    public delegate void SongConversionFailedHandler(Guid id, Song song, Exception ex);
}
