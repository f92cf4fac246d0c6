/*
 * Checks WebAPI, the HTTP client for the service's core API: URL building with an optional session
 * id, the first-use probe that follows a redirect to HTTPS, typed GET and POST calls, escaping of
 * argument pairs, resumable and direct downloads, and deletes. Each test gets a fresh service on a
 * free port serving its own folder with hello.txt written into it, plus an API object bound to
 * session S1; Dispose stops the service.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using RepClient;
using Xunit;

public class WebAPITests : IDisposable
{
    private readonly string _Folder = Helpers.NewFolder();
    private readonly int _Port = Helpers.FreePort();
    private readonly ReplicationService.ReplicationServiceStandIn _Service;
    private readonly WebAPI _Api;

    public WebAPITests()
    {
        _Service = Helpers.StartService(_Port, _Folder);
        _Api = new WebAPI("127.0.0.1", _Port, "S1");
        File.WriteAllText(Path.Combine(_Folder, "hello.txt"), "hello world");
    }

    public void Dispose()
    {
        _Service.Dispose();
    }

    [Fact]
    public void FirstUseFollowsTheTlsRedirect()
    {
        int port = Helpers.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        string asked = null;
        var thread = new Thread(() =>
        {
            var context = listener.GetContext();
            asked = context.Request.Url.PathAndQuery;
            context.Response.StatusCode = 302;
            context.Response.RedirectLocation = "https://127.0.0.1:4443/";
            context.Response.Close();
        });
        thread.Start();
        var api = new WebAPI("127.0.0.1", port);
        Assert.Equal("http://127.0.0.1:" + port, api.WebServiceURI);
        // The redirect probe runs when the HTTP client is first requested, not in the constructor,
        // since WebServiceURI is still plain http just before this call.
        Assert.NotNull(api.GetHttpClient());
        thread.Join();
        listener.Close();
        Assert.Equal("/core/api/ACL.SSL?onlyIfUnsecure=true", asked);
        Assert.Equal("https://127.0.0.1:4443", api.WebServiceURI);
        // This API has no session, so CreateURI adds no sessionId.
        Assert.Equal("https://127.0.0.1:4443/x", api.CreateURI("/x").ToString());
    }

    [Fact]
    public void CreateUriWithAndWithoutSession()
    {
        Assert.Equal("http://127.0.0.1:" + _Port + "/a?sessionId=S1", _Api.CreateURI("/a").ToString());
        // sessionId is appended with & when the path already has a query, and with ? otherwise.
        Assert.Equal("http://127.0.0.1:" + _Port + "/a?b=1&sessionId=S1", _Api.CreateURI("/a?b=1").ToString());
        // An IPv6 host is bracketed in the URI.
        Assert.Equal("http://[::1]:3000/a", new WebAPI("::1", 3000).CreateURI("/a").ToString());
        Assert.Equal("about:blank", new WebAPI(null, 0).CreateURI().ToString());
    }

    [Fact]
    public void GetAndPost()
    {
        var line = "2026-01-01 00:00:00.0000000|4|Warning||posted";
        // Posting one line returns the count 1 as text; Get<int> parses the answer, here 2 for the
        // two lines sent as the body.
        Assert.Equal("1", _Api.PostString(null, "Logs.Propagate", new MemoryStream(Encoding.UTF8.GetBytes(line + "\n"))));
        Assert.Equal(2, _Api.Get<int>(null, "Logs.Propagate", new MemoryStream(Encoding.UTF8.GetBytes("a\nb\n"))));
        // Trailing name-value pairs become query arguments, giving the same request as writing the
        // query by hand; a position with nothing stored answers an empty string.
        Assert.Equal(line, _Api.GetString(null, "Logs.RetrievePosition", "NUR", "4"));
        Assert.Equal(line, _Api.Get<string>(null, "Logs.RetrievePosition?NUR=4"));
        Assert.Equal("", _Api.Get<string>(null, "Logs.RetrievePosition", "NUR", "5"));
    }

    [Fact]
    public void ArgumentsAreEscapedInPairs()
    {
        File.WriteAllText(Path.Combine(_Folder, "a b&c=d.txt"), "odd name");
        // Spaces, & and = in a value are escaped, so the whole file name arrives as a single
        // argument.
        Assert.Equal("odd name", _Api.GetString(null, "Files.Download", "file", "a b&c=d.txt"));
        // Arguments must come in name-value pairs, so an odd count throws ArgumentException.
        Assert.Throws<ArgumentException>(() => _Api.GetString(null, "Files.Download", "file"));
        File.WriteAllText(Path.Combine(_Folder, "a+b&c#d.txt"), "odder name");
        var local = Path.Combine(Helpers.NewFolder(), "odd.txt");
        // DownloadFile also escapes + and #, which would otherwise be read as a space and as the
        // start of a fragment.
        _Api.DownloadFile(null, "a+b&c#d.txt", local);
        Assert.Equal("odder name", File.ReadAllText(local));
    }

    [Fact]
    public void DownloadsResumeAPartialFile()
    {
        var local = Path.Combine(Helpers.NewFolder(), "hello.txt");
        // The local file already holds five bytes, so only the rest is fetched and appended: HELLO
        // plus the server's remaining bytes gives HELLO world.
        File.WriteAllText(local, "HELLO");
        Assert.Equal(local, _Api.DownloadFile(null, "hello.txt", local).Path);
        Assert.Equal("HELLO world", File.ReadAllText(local));

        var folder = Helpers.NewFolder();
        // DirectDownloadFile takes a full API path, saves into a folder under the server's file
        // name and returns that path.
        var direct = _Api.DirectDownloadFile(null, "/core/api/Files.Download?file=hello.txt", folder);
        Assert.Equal(Path.Combine(folder, "hello.txt"), direct);
        Assert.Equal("hello world", File.ReadAllText(direct));

        // A missing file surfaces as a WebException carrying a 404 response, not as an empty
        // download.
        var missing = Assert.Throws<WebException>(() => _Api.DownloadFile(null, "missing.txt", local));
        Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
    }

    [Fact]
    public void DeleteFile()
    {
        _Api.DeleteFile(null, "hello.txt");
        Assert.False(File.Exists(Path.Combine(_Folder, "hello.txt")));
        Assert.Throws<WebException>(() => _Api.DeleteFile(null, "hello.txt"));
        Assert.Throws<FileNotFoundException>(() => _Api.DeleteFile(null, ""));
        // Each answer is released: more deletes than the connection limit go through.
        for (int i = 0; i < 3; i++)
        {
            File.WriteAllText(Path.Combine(_Folder, i + ".txt"), "x");
            _Api.DeleteFile(null, i + ".txt");
        }
    }
}
