using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AbDownloader.Core;
using AbDownloader.Data;
using AbZip.Serialization;
using VelroRix;
using VelroRix.Model;
using Xunit;

// Under Mono only classes that name no WPF type load: AbstractApplication, App and the view models do, so the
// catalogue, the installed-product search, the merge and the update check (each logs through
// AbstractApplication or builds BaseItems that listen to its language) can't run here.
public class UpdateAgentTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "VelroRixTests" + Guid.NewGuid().ToString("N"));

    public UpdateAgentTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void TheSignedInCustomerIsKeptInThePasswordZipAndOnlyReadBackWithItsPassword()
    {
        string file = Path.Combine(_folder, ".user");
        var customer = new Customer { UserToken = "t0k3n", CustomerId = "42", FirstName = "Ana", LastName = "Lind" };

        Assert.True(ZipedXmlSerializationHelper.SerializeToFileInZip(customer, "user", file, "secret"));

        var read = (Customer)ZipedXmlSerializationHelper.DeserializeFromFileInZip(typeof(Customer), "user", file, "secret");
        Assert.Equal("Ana Lind", read.FullName);
        Assert.Equal("t0k3n", read.UserToken);
        Assert.Null(ZipedXmlSerializationHelper.DeserializeFromFileInZip(typeof(Customer), "user", file, "wrong"));
        Assert.Null(ZipedXmlSerializationHelper.DeserializeFromFileInZip(typeof(Customer), "user", file + "2", "secret"));
    }

    [Fact]
    public void AnUpdateDownloadKeptInItsStateFileEndsFinishedOrAsFileNotFound()
    {
        byte[] setup = new byte[200000];
        new Random(1).NextBytes(setup);
        var listener = new HttpListener();
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                bool found = context.Request.Url.AbsolutePath == "/agent.zip";
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.OutputStream.Write(found ? setup : new byte[0], 0, found ? setup.Length : 0);
                context.Response.Close();
            }
        });
        try
        {
            string download = Path.Combine(_folder, "Download");
            string stateFile = Path.Combine(download, "agent.zip.xml");
            DownloadStateSerializer.Serialize(new DownloadItem(new DownloadItemData(new Uri(url + "agent.zip"), download, "setup.zip", true)), stateFile);
            File.WriteAllBytes(Path.Combine(download, "setup.zip"), new byte[] { 1, 2, 3 });

            IDownloadItem item = DownloadStateSerializer.Deserialize(stateFile);
            Assert.Equal(DownloadState.Finished, Run(item));
            Assert.Equal(setup, File.ReadAllBytes(item.DownloadData.FileDestination));

            var missing = new DownloadItem(new DownloadItemData(new Uri(url + "gone.zip"), download, "gone.zip", true));
            Assert.Equal(DownloadState.FileNotFound, Run(missing));
        }
        finally
        {
            listener.Close();
        }
    }

    private static DownloadState Run(IDownloadItem item)
    {
        var stopped = new ManualResetEventSlim();
        item.Stopped += (sender, args) => stopped.Set();
        item.DownloadAsync();
        Assert.True(stopped.Wait(10000));
        return item.State.State;
    }

    [Fact]
    public void AnIgnoredUpdateIsIgnoredForItsProductAndVersionOnlyUntilReset()
    {
        // The ignore list is kept in the agent's folder under the user's local data, which Mono takes from XDG_DATA_HOME.
        string before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
        try
        {
            UpdateManager updates = UpdateManager.Instance;
            var update = new VersionInfo(2.5, 2);

            Assert.True(updates.IgnoreUpdate(7, update));
            Assert.True(updates.IsUpdateIgnored(7, update));
            Assert.False(updates.IsUpdateIgnored(7, new VersionInfo(2.6, 2)));
            Assert.False(updates.IsUpdateIgnored(8, update));
            Assert.True(File.Exists(Path.Combine(_folder, "Obrotia", "VelroRix", "IgnoredUpdates.json")));

            updates.ResetIgnoredUpdatesForAppId(7);
            Assert.False(updates.IsUpdateIgnored(7, update));
            Assert.False(updates.IgnoredUpdatesExists());
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
        }
    }

    [Fact]
    public void AnUpdateShowsItsMajorAndItsVersionOnce()
    {
        Assert.Equal("6 (v6.10)", new VersionInfo(6.1, 6).DisplayVersion);
    }
}
