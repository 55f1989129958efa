/*
 * End-to-end tests of the site. xUnit makes one Site for the whole class, plus a new SiteTests,
 * and so a new Browser with an empty cookie jar, for each test. Tests log on as sample users or
 * open quick links, and go through pages and dialogs with GETs and form posts. They check the
 * returned HTML, the headers and the files left in the data folder.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class SiteTests : IClassFixture<Site>
{
    readonly Site site;
    readonly Browser browser;

    public SiteTests(Site site)
    {
        this.site = site;
        browser = new Browser(site);
    }

    [Fact]
    public async Task LogonRefusesAWrongPasswordThenListsTheHome()
    {
        // With no session cookie yet, the logon check lands the browser on Logon.aspx, whose form
        // the next post fills in.
        await browser.Get("/");
        Assert.EndsWith("/Logon.aspx", browser.Url);
        // A wrong password keeps the browser on the logon page and shows the server's message.
        await browser.Post("btnLogin", "UserName", "alice", "Password", "wrong");
        Assert.EndsWith("/Logon.aspx", browser.Url);
        Assert.Contains("The user name or password is wrong.", browser.Html);

        await browser.Post("btnLogin", "UserName", "alice", "Password", "wonderland");
        Assert.EndsWith("/Content.aspx", browser.Url);
        Assert.Contains("readme.txt", browser.Html);
        Assert.Contains(">projects</a>", browser.Html);
    }

    [Fact]
    public async Task SubfolderOpens()
    {
        await browser.LogOn("alice", "wonderland");
        await browser.Get("Content.aspx?path=%2fprojects");
        Assert.Contains("plan.txt", browser.Html);
        Assert.DoesNotContain("readme.txt", browser.Html);
    }

    [Fact]
    public async Task DownloadSendsAFileOrAFolderAsZipOnce()
    {
        await browser.LogOn("alice", "wonderland");
        await browser.Get("Content.aspx?download=%2freadme.txt");
        Assert.Equal("attachment; filename=\"readme.txt\"", browser.Response.Content.Headers.GetValues("content-disposition").Single());
        Assert.Equal(File.ReadAllText(site.DataFile("alice", "readme.txt")), browser.Html);

        await browser.Get("Content.aspx?download=%2fprojects");
        // The folder comes as a zip whose only entry is plan.txt, named relative to the folder.
        using (ZipArchive archive = new ZipArchive(await browser.Response.Content.ReadAsStreamAsync()))
            Assert.Equal("plan.txt", archive.Entries.Single().FullName);

        // Opening Download.aspx again without a new download gives an empty page, so each download
        // is served once.
        await browser.Get("Download.aspx");
        Assert.Equal("<html></html>", browser.Html);
    }

    [Fact]
    public async Task NewFolderDialogMakesTheFolder()
    {
        await browser.LogOn("alice", "wonderland");
        // The dialog is opened as its popup link would open it, with the parent folder
        // url-encoded.
        await browser.Get("NewFolderDialog.aspx?parent=%2fprojects");
        await browser.Post("Ok", "FolderName", "drafts");
        Assert.Contains("window.opener.location.reload();", browser.Html);
        Assert.True(Directory.Exists(site.DataFile("alice", "projects/drafts")));
    }

    [Fact]
    public async Task RenameDialogRenamesInTheSameFolder()
    {
        await browser.LogOn("bob", "builder");
        // %26 decodes to "&", so the label must show the name HTML-encoded.
        await browser.Get("RenameDialog.aspx?src=%2fQ%26A.txt");
        Assert.Contains("<span id=\"From\">Q&amp;A.txt</span>", browser.Html);
        // This second GET replaces the page, so the post renames list.txt, and the result stays in
        // photos.
        await browser.Get("RenameDialog.aspx?src=%2fphotos%2flist.txt");
        Assert.Contains("<span id=\"From\">list.txt</span>", browser.Html);
        await browser.Post("Ok", "RenameTo", "pictures.txt");
        Assert.Contains("window.opener.location.reload();", browser.Html);
        Assert.True(File.Exists(site.DataFile("bob", "photos/pictures.txt")));
    }

    [Fact]
    public async Task PropertiesDialogShowsTheItem()
    {
        await browser.LogOn("alice", "wonderland");
        await browser.Get("PropertiesDialog.aspx?src=%2fprojects%2fplan.txt");
        Assert.Contains("plan.txt Properties", browser.Html);
        Assert.Contains("<td>Name</td><td>plan.txt</td>", browser.Html);
        Assert.Contains("<td>Type</td><td>File</td>", browser.Html);
        Assert.Contains("<td>Size</td><td>31</td>", browser.Html);
    }

    [Fact]
    public async Task DialogsRefuseBadInput()
    {
        await browser.LogOn("alice", "wonderland");
        await browser.Get("NewFolderDialog.aspx?parent=%2f");
        // A name with a slash is refused by the dialog's own check. Each post reuses the hidden
        // fields of the page the previous one returned.
        await browser.Post("Ok", "FolderName", "a/b");
        Assert.Contains("a character that a folder name can't hold", browser.Html);
        // An existing name gets the server's message instead.
        await browser.Post("Ok", "FolderName", "projects");
        Assert.Contains("A file or folder of that name exists already.", browser.Html);

        await browser.Get("RenameDialog.aspx?src=%2fnotes.txt");
        await browser.Post("Ok", "RenameTo", "readme.txt");
        Assert.Contains("A file or folder of that name exists already.", browser.Html);
        Assert.True(File.Exists(site.DataFile("alice", "notes.txt")));

        await browser.Get("PropertiesDialog.aspx?src=%2fmissing.txt");
        Assert.Contains("The file or folder was not found.", browser.Html);

        // Opened without their query values, all five dialogs must answer with the closing script,
        // even though the browser is logged on.
        foreach (string dialog in new[] { "NewFolderDialog.aspx", "RenameDialog.aspx", "PropertiesDialog.aspx", "UploadDialog.aspx", "UploadClient.aspx" })
        {
            await browser.Get(dialog);
            Assert.Contains("window.close();", browser.Html);
        }
    }

    [Fact]
    public async Task UploadDialogStoresEachFile()
    {
        await browser.LogOn("bob", "builder");
        await browser.Get("UploadDialog.aspx?parent=%2fphotos");
        // Posts two file parts under one field name, as a multiple-file input posts them.
        await browser.Post("Upload", "file:RadUpload", "one.txt", "file:RadUpload", "two.txt");
        Assert.Contains("uploadComplete();", browser.Html);
        Assert.Equal("Content of one.txt", File.ReadAllText(site.DataFile("bob", "photos/one.txt")));
        Assert.Equal("Content of two.txt", File.ReadAllText(site.DataFile("bob", "photos/two.txt")));
    }

    [Fact]
    public async Task UploadClientPostsToUploadFiles()
    {
        await browser.LogOn("bob", "builder");
        await browser.Get("UploadClient.aspx?parent=/");
        // The text after the uploadId marker holds the upload URL in its first value attribute.
        // Swapping Html for a bare form tag makes Post send no hidden fields and target that URL.
        string url = Browser.Attribute(browser.Html.Split("id=\"uploadId\"")[1], "value");
        browser.Html = "<form action=\"" + url + "\">";
        await browser.Post("send", "file:file0", "client.txt");
        Assert.Equal("Content of client.txt", File.ReadAllText(site.DataFile("bob", "client.txt")));
    }

    [Fact]
    public async Task UploadsRefuseExistingFilesAndBadPaths()
    {
        await browser.LogOn("bob", "builder");
        await browser.Get("UploadDialog.aspx?parent=%2f");
        await browser.Post("Upload", "file:RadUpload", "todo.txt");
        Assert.Equal("Fix the roof.\n", File.ReadAllText(site.DataFile("bob", "todo.txt")));

        await browser.Get("UploadClient.aspx?parent=%2f");
        string url = Browser.Attribute(browser.Html.Split("id=\"uploadId\"")[1], "value");
        // A path without its leading slash must store nothing anywhere under the data folder.
        browser.Html = "<form action=\"" + url.Replace("path=%2f", "path=nested") + "\">";
        await browser.Post("send", "file:file0", "nowhere.txt");
        Assert.Empty(Directory.GetFiles(site.Data, "nowhere.txt", SearchOption.AllDirectories));

        // Through the upload client, the same name clash gives HTTP 500 and still leaves the file
        // untouched.
        browser.Html = "<form action=\"" + url + "\">";
        await browser.Post("send", "file:file0", "todo.txt");
        Assert.Equal(500, (int)browser.Response.StatusCode);
        Assert.Equal("Fix the roof.\n", File.ReadAllText(site.DataFile("bob", "todo.txt")));
    }

    [Fact]
    public async Task QuickLinkWithoutPasswordDownloads()
    {
        // No logon is needed, since the quick link page opens for anyone.
        await browser.Get("QuickLink.aspx?qlid=plan");
        Assert.Contains("<span id=\"FileName\">plan.txt</span>", browser.Html);
        Assert.Contains("Description: The project plan", browser.Html);
        // The post only returns a script for the download frame, so the test then loads
        // Download.aspx as that frame would.
        await browser.Post("DownloadButton");
        Assert.Contains("reloadDownloadFrame();", browser.Html);
        await browser.Get("Download.aspx");
        Assert.Equal("attachment; filename=\"plan.txt\"", browser.Response.Content.Headers.GetValues("content-disposition").Single());
        Assert.Equal(File.ReadAllText(site.DataFile("alice", "projects/plan.txt")), browser.Html);

        // Adds a link with an empty password field and a far expiry, whose description must come
        // back HTML-encoded.
        File.AppendAllText(Path.Combine(site.Data, "quicklinks.txt"), "qa|home/alice/notes.txt||2099-12-31|Q&A <draft>\n");
        await browser.Get("QuickLink.aspx?qlid=qa");
        Assert.Contains("Description: Q&amp;A &lt;draft&gt;", browser.Html);
    }

    [Fact]
    public async Task QuickLinkAsksForItsPassword()
    {
        // This link has a password, so the page sends the browser to the password page, carrying
        // its own URL for the return.
        await browser.Get("QuickLink.aspx?qlid=list");
        Assert.Contains("/QuickLinkLogon.aspx?ReturnUrl=", browser.Url);
        await browser.Post("btnLogin", "PassWord", "wrong");
        Assert.Contains("The quick link password is wrong.", browser.Html);
        await browser.Post("btnLogin", "PassWord", "letmein");
        Assert.EndsWith("/QuickLink.aspx?qlid=list", browser.Url);
        Assert.Contains("<span id=\"FileName\">todo.txt</span>", browser.Html);
        // This link has no description, so its element is left out.
        Assert.DoesNotContain("id=\"Description\"", browser.Html);
        await browser.Post("DownloadButton");
        await browser.Get("Download.aspx");
        Assert.Equal("Fix the roof.\n", browser.Html);
    }

    [Fact]
    public async Task QuickLinkRefusesExpiredAndUnknownLinks()
    {
        await browser.Get("QuickLink.aspx?qlid=old");
        // An empty password is posted, because the expected messages concern the expiry and the
        // unknown id, not the password.
        await browser.Post("btnLogin", "PassWord", "");
        Assert.Contains("The quick link has expired.", browser.Html);
        await browser.Get("QuickLink.aspx?qlid=nothing");
        await browser.Post("btnLogin", "PassWord", "");
        Assert.Contains("There is no such quick link.", browser.Html);
    }
}
