namespace Talteto.Converter.Commons.Naming
{
    public enum NamingFeaturesFlags
    {
        /// <summary>"Artist - Title" instead of "Title - Artist".</summary>
        ArtistBeforeTitle,

        /// <summary>A featured artist ("A feat. B") moves behind the title: "A - Title (feat. B)".</summary>
        MoveArtistBehindTitle
    }
}
