using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Xunit;

// Runs the built StickyUpdater.exe under Mono against the stand-in server of stubs/serve.sh,
// with the display, HOME (registry) and TMPDIR (download cache) of the README's test command.
public class UpdaterTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string game, home, temp;

    public UpdaterTests()
    {
        game = Directory.CreateDirectory(Path.Combine(root, "game")).FullName;
        home = Directory.CreateDirectory(Path.Combine(root, "home")).FullName;
        temp = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
        File.Copy(typeof(StickyUpdater.Form1).Assembly.Location, Path.Combine(game, "StickyUpdater.exe"));
    }

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void UpdateReplacesTheGameStartsItAndRecordsTheVersion()
    {
        File.WriteAllText(Path.Combine(game, "old.txt"), "old");
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(game, "old")).FullName, "old.txt"), "old");
        Update();
        Assert.False(File.Exists(Path.Combine(game, "old.txt")));
        Assert.False(Directory.Exists(Path.Combine(game, "old")));
        Assert.True(File.Exists(Path.Combine(game, "data.txt")));
        Assert.Equal(ListVersion(), RecordedVersion());
    }

    [Fact]
    public void StalePackageIsFetchedAgain()
    {
        File.WriteAllText(Path.Combine(temp, "package.7z"), "stale");
        Update();
        Assert.Equal(Environment.GetEnvironmentVariable("PACKAGE_MD5"), KeyGenerator.GetMD5Checksum(Path.Combine(temp, "package.7z")));
    }

    [Fact]
    public void EmptyListSaysNotOnlineAndLeavesTheFolder()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        File.WriteAllText(Path.Combine(game, "old.txt"), "old");
        string[] before = Listing();
        Process updater = Start($"http://127.0.0.1:{port}/version.txt");
        CloseBox("Error while getting downloading list");
        Assert.True(updater.WaitForExit(30000));
        Assert.Equal(before, Listing());
    }

    [Fact]
    public void SecondStartSaysUpToDateAndForgetsTheVersion()
    {
        Update();
        Assert.True(File.Exists(Path.Combine(game, "StickyUpdater.exe")));
        string[] updated = Listing();
        Process updater = Start(null);
        CloseBox(null);
        Assert.True(updater.WaitForExit(30000));
        Assert.Null(RecordedVersion());
        Assert.Equal(updated, Listing());
    }

    void Update()
    {
        Assert.True(Start(null).WaitForExit(60000));
        string started = Path.Combine(game, "started.txt");
        for (int i = 0; i < 100 && !File.Exists(started); i++)
            Thread.Sleep(200);
        Assert.True(File.Exists(started));
        Assert.True(File.Exists(Path.Combine(game, "STICKMAN.exe")));
    }

    Process Start(string verInfo)
    {
        var info = new ProcessStartInfo("mono", "StickyUpdater.exe") { WorkingDirectory = game, UseShellExecute = false };
        info.EnvironmentVariables["HOME"] = home;
        info.EnvironmentVariables["TMPDIR"] = temp;
        if (verInfo != null)
            info.EnvironmentVariables["VERINFO_URL"] = verInfo;
        return Process.Start(info);
    }

    static void CloseBox(string caption)
    {
        if (caption != null)
            XDoTool($"search --sync --name \"^{caption}$\"");
        XDoTool("search --sync --name \"^OK$\"");
        Thread.Sleep(500);
        XDoTool("key Return");
    }

    static void XDoTool(string arguments)
    {
        Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false });
        if (!xdotool.WaitForExit(30000))
        {
            xdotool.Kill();
            Assert.Fail("xdotool " + arguments + " timed out");
        }
    }

    string[] Listing() => Directory.GetFileSystemEntries(game, "*", SearchOption.AllDirectories).OrderBy(entry => entry).ToArray();

    static string ListVersion() => new WebClient().DownloadString(Environment.GetEnvironmentVariable("VERINFO_URL")).Split('\n')[0];

    string RecordedVersion()
    {
        string values = Directory.GetFiles(Path.Combine(home, ".mono", "registry"), "values.xml", SearchOption.AllDirectories).Single();
        return XDocument.Load(values).Root.Elements("value").SingleOrDefault(value => (string)value.Attribute("name") == "CurrentVersion")?.Value;
    }
}
