using System.IO;
using System.Text;
using System.Threading.Tasks;
using LoopbackServer;
using RenvaZa.SocialNetworks;
using RenvaZa.Utils;
using Xunit;

public class RenvaZaTests
{
    // PostNow opens ShareUrl in the browser after ComposeUrl; the URLs are checked without a browser.
    [Fact]
    public void EachNetworkComposesItsShareUrl()
    {
        SocialService[] services =
        {
            new Twitter("http://x.org/b 1", "my badge", "me"),
            new Facebook("http://x.org/b"),
            new GooglePlus("http://x.org/b", null),
            new Tumblr("https://x.org/b", null, "nice one", null),
            new Pinterest("http://x.org/b", "http://x.org/i.png", "pin it"),
        };
        foreach (SocialService service in services)
        {
            service.ComposeUrl();
        }

        Assert.Equal("https://twitter.com/intent/tweet?url=http://x.org/b%201&text=my%20badge&via=me", services[0].ShareUrl);
        Assert.Equal("https://www.facebook.com/sharer/sharer.php?u=http://x.org/b", services[1].ShareUrl);
        Assert.Equal("https://plus.google.com/share?url=http://x.org/b", services[2].ShareUrl);
        Assert.Equal("https://www.tumblr.com/share/link?url=x.org/b&description=nice%20one", services[3].ShareUrl);
        Assert.Equal("http://pinterest.com/pin/create/button/?url=http://x.org/b&media=http://x.org/i.png&description=pin%20it", services[4].ShareUrl);
    }

    [Fact]
    public void ALinkWithItsOwnQueryAndACommentWithAnAmpersandStayWhole()
    {
        var pinterest = new Pinterest("http://x.org/b?id=1&lang=en", "http://x.org/i.png", "Tom & Jerry");
        pinterest.ComposeUrl();

        Assert.Equal("http://pinterest.com/pin/create/button/?url=http://x.org/b?id=1%26lang=en&media=http://x.org/i.png&description=Tom%20%26%20Jerry", pinterest.ShareUrl);
    }

    [Fact]
    public void ATweetWithAnAmpersandHashOrPlusStaysWhole()
    {
        var twitter = new Twitter("http://x.org/b", "Tom & Jerry #1 + 2", "me");
        twitter.ComposeUrl();

        Assert.Equal("https://twitter.com/intent/tweet?url=http://x.org/b&text=Tom%20%26%20Jerry%20%231%20%2B%202&via=me", twitter.ShareUrl);
    }

    [Fact]
    public void TumblrSharesTheLinkWithoutAComment()
    {
        var tumblr = new Tumblr("https://x.org/b", null, null, null);
        tumblr.ComposeUrl();

        Assert.Equal("https://www.tumblr.com/share/link?url=x.org/b", tumblr.ShareUrl);
    }

    [Fact]
    public void UploadImageReportsTheLinkTheServerAnswers()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "PNGDATA");
        var result = new TaskCompletionSource<string>();
        ImageUploader.OnUploadSuccessful += (name, link) => result.TrySetResult(link);
        ImageUploader.OnUploadError += (name, message, ex) => result.TrySetResult("error: " + message);
        try
        {
            using (var server = new LoopbackHttpServer(0, "/upload/", context =>
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer = body.Contains("PNGDATA") ? "<upload><link>http://127.0.0.1/i/" + body.Length + "</link></upload>" : "<error/>";
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }))
            {
                ImageUploader.UploadImage(server.Url, file);

                Assert.True(result.Task.Wait(10000));
                Assert.StartsWith("http://127.0.0.1/i/", result.Task.Result);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }
}
