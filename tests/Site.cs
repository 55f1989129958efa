/*
 * Site starts the web site through make on free loopback ports with a temporary data folder of its
 * own, waits until the logon page answers, and removes both on Dispose. Browser talks to that site
 * over HTTP, keeping the session cookie and the last URL and HTML that its GETs and postbacks
 * build on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

// The site started as README says (make run), on its own port and a fresh copy of the sample data.
public sealed class Site : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "titan-test-" + Guid.NewGuid().ToString("N"));
    public readonly string Root;
    readonly Process process;

    public Site()
    {
        // Walks up from the test output folder to the first folder that holds a Makefile and uses
        // it as the repository.
        string repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Makefile")))
            repo = Path.GetDirectoryName(repo);
        int port = FreePort();
        Root = "http://127.0.0.1:" + port + "/";
        process = Process.Start(new ProcessStartInfo("make", $"-s -C {repo} run PORT={port} FASTCGI_PORT={FreePort()} DATA={Data}"));
        using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        // Makes up to 120 tries a second apart. A refused connection surfaces through .Result as
        // an AggregateException and counts as not ready, as a failing status does.
        for (int i = 0; i < 120; i++)
        {
            try
            {
                if (client.GetAsync(Root + "Logon.aspx").Result.IsSuccessStatusCode)
                    return;
            }
            catch (AggregateException)
            {
            }
            Thread.Sleep(1000);
        }
        throw new TimeoutException("The site did not start.");
    }

    static int FreePort()
    {
        // Port 0 makes the system pick a free port, and the listener stops at once so make can
        // bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public string DataFile(string user, string path) => Path.Combine(Data, "home", user, path);

    public void Dispose()
    {
        // Kill(true) also ends the processes make started, before the data folder is removed.
        process.Kill(true);
        Directory.Delete(Data, true);
    }
}

// A browser: cookies, redirects, and postbacks that carry the page's hidden fields.
public class Browser
{
    /// <summary>
    /// The cookie container keeps the ASP.NET session cookie between requests, and the handler
    /// follows redirects.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(100) };
    readonly string root;
    public string Url, Html;
    public HttpResponseMessage Response;

    public Browser(Site site)
    {
        root = site.Root;
    }

    /// <summary>
    /// Relative urls resolve against the last page, or against the site root before any request, so
    /// "Download.aspx" after ".../Content.aspx" stays in that folder.
    /// </summary>
    public Task<string> Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(Url ?? root), url)));

    // Posts the page's form as its button would; "file:X", "a.txt" posts a file a.txt, "Content of a.txt", in X.
    public Task<string> Post(string button, params string[] nameValues)
    {
        MultipartFormDataContent form = new MultipartFormDataContent();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            form.Add(new StringContent(Attribute(input.Value, "value")), Attribute(input.Value, "name"));
        // The clicked button goes in by its name, which is how ASP.NET tells which button's click
        // to raise.
        form.Add(new StringContent(""), button);
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            if (nameValues[i].StartsWith("file:"))
                form.Add(new StringContent("Content of " + nameValues[i + 1]), nameValues[i].Substring(5), nameValues[i + 1]);
            else
                form.Add(new StringContent(nameValues[i + 1]), nameValues[i]);
        }
        string action = Attribute(Regex.Match(Html, "<form[^>]*>").Value, "action");
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Url), action)) { Content = form });
    }

    public async Task<string> Send(HttpRequestMessage request)
    {
        Response = await client.SendAsync(request);
        Url = Response.RequestMessage.RequestUri.ToString();
        return Html = await Response.Content.ReadAsStringAsync();
    }

    public async Task LogOn(string user, string password)
    {
        await Get("Logon.aspx");
        await Post("btnLogin", "UserName", user, "Password", password);
    }

    /// <summary>
    /// A missing attribute gives "", since a failed match has an empty group. The leading space
    /// keeps "name" from matching inside "filename", and value="a&amp;amp;b" gives "a&amp;b".
    /// </summary>
    public static string Attribute(string tag, string name) =>
        WebUtility.HtmlDecode(Regex.Match(tag, " " + name + "=\"([^\"]*)\"").Groups[1].Value);
}
