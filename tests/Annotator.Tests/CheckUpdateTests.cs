using System;
using System.Collections.Generic;
using System.Threading;
using CheckUpdateAPI;
using CheckUpdateAPI.Properties;
using UpdateCheck = com.dormetro.windows.CheckUpdateAPI;
using Microsoft.Win32;
using Xunit;

public class CheckUpdateTests
{
    [Theory]
    [InlineData(null, true)]   // never checked
    [InlineData(2, false)]     // checked recently
    [InlineData(31, true)]     // checked 31 days ago
    public void QuestionComesBackAfterThirtyDays(int? daysAgo, bool expired)
    {
        string app = "UpdateTest" + Guid.NewGuid().ToString("N");
        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\DORMETRO\" + app))
        {
            if (daysAgo != null)
                rk.SetValue("lastTimeCheckUpdate", DateTime.Now.AddDays(-daysAgo.Value).Ticks.ToString());
        }
        try
        {
            Assert.Equal(expired, UpdateCheck.isCheckUpdateExpired(app));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\DORMETRO\" + app);
        }
    }

    static string Ask(string currVersion)
    {
        string result = null;
        var done = new ManualResetEventSlim();
        UpdateCheck.do_checkUpdateAPI(r => { result = r; done.Set(); }, "uuid", "137", currVersion, "msi", "windows", "x64", "en-US", "10.0");
        Assert.True(done.Wait(20000));
        return result;
    }

    [Fact]
    public void OlderVersionIsHandedTheNewerReleasesAndUnreachableServerAnEmptyString()
    {
        string saved = Settings.Default.UpdateApiUrl;
        var releases = new List<Dictionary<string, string>>();
        foreach (string v in new[] { "2.0.1", "2.1.0", "1.9.0" })
            releases.Add(new Dictionary<string, string> { { "version", v }, { "release_note", "notes " + v }, { "download_url", "http://127.0.0.1/a.zip" } });
        try
        {
            using (var server = new UpdateServer(releases))
            {
                Settings.Default.UpdateApiUrl = server.Url;
                string reply = Ask("2.0.0");
                Assert.Contains("\"2.1.0\"", reply);
                Assert.Contains("\"2.0.1\"", reply);
                Assert.DoesNotContain("1.9.0", reply);
                Assert.True(reply.IndexOf("2.1.0") < reply.IndexOf("2.0.1"));
            }
            Assert.Equal("", Ask("2.0.0"));
        }
        finally
        {
            Settings.Default.UpdateApiUrl = saved;
        }
    }
}
