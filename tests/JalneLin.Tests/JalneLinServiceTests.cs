using System.Linq;
using JalneLin;
using JalneLin.Exceptions;
using JalneLin.Model;
using JalneLinServer;
using Xunit;

// Audio recognition runs ffmpeg and fpcalc, other programs: only the text search and track loading run here.
public class JalneLinServiceTests
{
    [Fact]
    public void ReleasesAreFoundByTextAndTheirTracksLoadedByMedium()
    {
        var service = new JalneLinService();
        using (var server = new MusicServiceStandIn())
        {
            service.ServiceUrl = server.BaseUrl;

            Release release = service.RecognizeReleasesByText("Kodaline - In a Perfect World").Single();
            Assert.Equal("In a Perfect World - Kodaline", release.ToString());

            service.LoadTracks(release);
            Assert.True(release.ReleaseTracksLoaded);
            Assert.Equal(new[] { "kodaline---in-a-perfect-world.1", "kodaline---in-a-perfect-world.2" },
                release.ReleaseTracks.Select(t => t.MediumId).Distinct());
            Assert.Equal(new int?[] { 1, 2, 1, 2 }, release.ReleaseTracks.Select(t => t.Position));
        }
        Assert.Throws<ConnectionException>(() => service.RecognizeReleasesByText("Kodaline"));
    }
}
