/*
 * End-to-end xUnit tests that run the site as a real server, drive AddContent.aspx over HTTP and
 * check rows with the sqlite3 command-line tool. Site is a class fixture, so one server and
 * database serve all tests and rows accumulate, which is why some tests compare counts before and
 * after. xUnit builds a new AddContentTests per test, so each test gets fresh cookies and a login
 * never carries over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// The site started by start.sh on a copy of the built web root, with a fresh database.
/// </summary>
public class Site : IDisposable
{
    public const string Host = "http://127.0.0.1:18080", Url = Host + "/AddContent.aspx";
    /// <summary>
    /// Four directories up from the test output, taken as the repository root holding src and
    /// start.sh.
    /// </summary>
    static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../"));
    readonly string Root = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
    readonly Process server;

    public Site()
    {
        Run("cp", "-r", Repo + "src", Root);
        File.Delete(Root + "/App_Data/site.db");
        ProcessStartInfo start = new ProcessStartInfo("sh", new[] { Repo + "start.sh" });
        start.Environment["WEB_ROOT"] = Root;
        start.Environment["PORT"] = "18080";
        start.Environment["FCGI_PORT"] = "19000";
        start.Environment["LC_ALL"] = "C";
        server = Process.Start(start);
        // Polls 120 times, 500 ms apart (about 60 s), until the page answers with success. If it
        // never does, the constructor returns anyway and the tests fail on their own requests.
        for (int i = 0; i < 120; i++)
        {
            try
            {
                new HttpClient().GetAsync(Url).Result.EnsureSuccessStatusCode();
                return;
            }
            catch (Exception)
            {
                Thread.Sleep(500);
            }
        }
    }

    static string Run(string file, params string[] args)
    {
        Process p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Trim();
    }

    public string Sql(string query)
    {
        // sqlite3's default list output joins columns with "|", which is the format the assertions
        // compare against.
        return Run("sqlite3", Root + "/App_Data/site.db", query);
    }

    public void Dispose()
    {
        // Kills the whole process tree, so children started by the script stop before the copy is
        // deleted.
        server.Kill(true);
        server.WaitForExit();
        Directory.Delete(Root, true);
    }
}

public class AddContentTests : IClassFixture<Site>
{
    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";
    /// <summary>
    /// Joins a content row to its Article row by ItemID; tests append the ID the page answered.
    /// </summary>
    const string Article = "FROM CommonModel JOIN Article ON ItemID = ID WHERE GeneralID = ";
    readonly Site site;
    readonly CookieContainer cookies = new CookieContainer();
    readonly HttpClient http;

    public AddContentTests(Site site)
    {
        this.site = site;
        http = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
    }

    void Login(string name)
    {
        // The cookie value carries the name as UTF-8 Base64; tests that skip this call post
        // without a login.
        cookies.Add(new Uri(Site.Url), new Cookie("ManageState", "LoginName=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(name))));
    }

    string Post(string url, params string[] pairs)
    {
        List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
        }
        return http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    string Submit(string title, string modelid)
    {
        return Post(Site.Url, "action", "1", "title", title, "content", "正文", "nodeid", "2", "modelid", modelid);
    }

    [Fact]
    public void MobileSubmitStoresMaskedTitleDecodedLoginAndParentTree()
    {
        Login("张三");
        string id = Submit("赌博新闻", "1");
        // Expects the masked title, the decoded name as both Inputer and author, and the tree of
        // node 2 under node 1.
        Assert.Equal("**新闻|张三|,1,2,|99|正文|张三", site.Sql("SELECT Title, Inputer, ParentTree, Status, content, author " + Article + id));
    }

    [Fact]
    public void MobileSubmitAnswersMinusOneWhenEmptyAndMinusTwoWhenAddingFails()
    {
        // Without a login, an empty title answers -1 and a titled post answers -2; once logged in,
        // model 9 still answers -2.
        Assert.Equal("-1", Submit("", "1"));
        Assert.Equal("-2", Submit("标题", "1"));
        Login("张三");
        Assert.Equal("-2", Submit("标题", "9"));
    }

    [Fact]
    public void OpenPageShowsNodeName()
    {
        Assert.Contains("添加文章至:国内新闻", http.GetStringAsync(Site.Url + "?NodeID=2&ModelID=1").Result);
    }

    [Fact]
    public void FormAddStoresFieldRowsAndEmptiesTextBoxesButNotAnEmptyTitle()
    {
        Login("李四");
        string url = Site.Url + "?NodeID=2&ModelID=1", page = http.GetStringAsync(url).Result, count = site.Sql("SELECT COUNT(*) FROM CommonModel");
        // Values sit at odd indexes: 1 and 3 take the state fields scraped below, and 15 is the
        // title.
        string[] form = { "__VIEWSTATE", "", "__EVENTVALIDATION", "", "readContent", "添加", "txt_Content", "表单正文",
            "txtPeriod", "2026-01-02", "txt_Period", "2026-03-04", "txt_AttachSize", "123", "txtTitle", " " };
        form[1] = Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        form[3] = Regex.Match(page, "id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value;
        Post(url, form);
        // A one-space title must add nothing, so the count matches the one read before the post.
        Assert.Equal(count, site.Sql("SELECT COUNT(*) FROM CommonModel"));
        form[15] = "表单标题";
        page = Post(url, form);
        string id = Regex.Match(page, "id=\"Info\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;
        Assert.Equal("表单标题|表单正文|01/02/2026|03/04/2026|123|李四", site.Sql("SELECT Title, content, Period, AttachSize, author " + Article + id));
        Assert.Contains("<input type=\"text\" name=\"txtTitle\" id=\"txtTitle\" />", page);
        Assert.Matches("<textarea [^>]*>\\s*</textarea>", page);
    }

    [Fact]
    public void CameraUploadAnswersUrlThatServesThePicture()
    {
        string url = Post(Site.Url, "type", "image", "data", Png);
        Assert.Matches("^/UploadFiles/Camera/\\d+\\.jpg$", url);
        // Fetches the answered path and compares only the first two bytes of the served file.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, http.GetByteArrayAsync(Site.Host + url).Result[..2]);
    }

    [Fact]
    public void SavePicturesInsertsTheSessionList()
    {
        string url = Post(Site.Url, "type", "image", "data", Png);
        Assert.Equal("添加成功", Post(Site.Url, "type", "imageS"));
        Assert.Equal("1", site.Sql("SELECT COUNT(*) FROM PicTure WHERE PicSize > 0 AND PicUrl = '" + url + "'"));
    }

    [Fact]
    public void ClearSessionThenSaveInsertsNothing()
    {
        string count = site.Sql("SELECT COUNT(*) FROM PicTure");
        Post(Site.Url, "type", "image", "data", Png);
        Post(Site.Url, "type", "clearSession");
        // After clearSession the save answers with the exception text rather than the success
        // text, and writes no row.
        Assert.Equal("Object reference not set to an instance of an object", Post(Site.Url, "type", "imageS"));
        Assert.Equal(count, site.Sql("SELECT COUNT(*) FROM PicTure"));
    }

    [Fact]
    public void PageMethodSayHelloAnswersJson()
    {
        StringContent body = new StringContent("{}", Encoding.UTF8, "application/json");
        // The page-method result comes back wrapped in a "d" property.
        Assert.Equal("{\"d\":\"Hello Ajax!\"}", http.PostAsync(Site.Url + "/SayHello", body).Result.Content.ReadAsStringAsync().Result);
    }
}
