using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Each test runs the Player as a user does, in an install folder of its own, against the CDN stand-in.
// They run one at a time: a Player sees the processes that another test starts.
public class PlayerTests : IDisposable
{
    readonly string _root = Directory.CreateTempSubdirectory().FullName;
    readonly List<string> _output = new List<string>();
    HttpListener _cdn;
    Process _player;

    string Game => Path.Combine(_root, "game");
    string Site => Path.Combine(_root, "site");
    string Install => Path.Combine(_root, "install");

    public PlayerTests()
    {
        Directory.CreateDirectory(Game);
        Directory.CreateDirectory(Install);
        Write(Site, "patcherversion.txt", "1");
        Write(Site, "build.txt", "1.0.7");
        Write(_root, "game.sh", "#!/bin/sh\ntouch started\n");
        File.SetUnixFileMode(Path.Combine(_root, "game.sh"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
    }

    static void Write(string folder, string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
        File.WriteAllText(Path.Combine(folder, path), text);
    }

    int StartCdn()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        _cdn = Cdn.Start(Game, Site, port);
        return port;
    }

    void StartPlayer(int port)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Install, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Patcher).Assembly.Location);
        start.ArgumentList.Add(Path.Combine(_root, "game.sh"));
        start.Environment["http_proxy"] = "http://127.0.0.1:" + port;
        start.Environment.Remove("no_proxy");
        _player = Process.Start(start);
        _player.OutputDataReceived += (sender, line) =>
        {
            lock (_output)
                _output.Add(line.Data);
        };
        _player.BeginOutputReadLine();
    }

    void Click(string what) => _player.StandardInput.WriteLine("click " + what);

    string[] Output()
    {
        lock (_output)
            return _output.ToArray();
    }

    void WaitFor(string line, Action meanwhile = null)
    {
        var end = DateTime.Now.AddSeconds(30);
        while (!Output().Contains(line))
        {
            Assert.True(DateTime.Now < end, "not printed: " + line + "\n" + string.Join("\n", Output()));
            meanwhile?.Invoke();
            Thread.Sleep(200);
        }
    }

    void WaitForDialog(Stages stage)
    {
        WaitFor("ErrorTitle: " + Stage.Titles[(int)stage]);
        WaitFor("ErrorMessage: " + Stage.Messages[(int)stage]);
    }

    void AssertInstalled()
    {
        WaitFor("Status: " + Stage.Strings[(int)Stages.AllDone]);
        foreach (var file in Directory.GetFiles(Game, "*", SearchOption.AllDirectories))
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(Install, Path.GetRelativePath(Game, file))));
    }

    public void Dispose()
    {
        if (!_player.HasExited)
            _player.Kill();
        _player.WaitForExit();
        _cdn.Close();
        Directory.Delete(_root, true);
    }

    [Fact]
    public void PatchBringsTheInstallUpToDateThenStartsTheGame()
    {
        // the game's data folder is named after the game, as Stage names it
        var data = Stage.Strings[(int)Stages.GameIsRunning].Split(' ')[0] + "_Data/";
        Write(Game, "assetbundles/menu.bundle", "menu");
        Write(Install, "assetbundles/menu.bundle", "menu");
        Write(Game, "readme.txt", "new");
        Write(Install, "readme.txt", "old");
        Write(Game, data + "level one.dat", "level");
        Write(Install, "assetbundles/obsolete.bundle", "obsolete");
        StartPlayer(StartCdn());
        Click("Start");

        AssertInstalled();
        Assert.Contains("Version: Version Found:1.0.7", Output());
        Assert.False(File.Exists(Path.Combine(Install, "assetbundles/obsolete.bundle")));
        Assert.False(File.Exists(Path.Combine(Install, "started")));
        Click("Start");
        SpinWait.SpinUntil(() => File.Exists(Path.Combine(Install, "started")), 10000);
        Assert.True(File.Exists(Path.Combine(Install, "started")));
    }

    [Fact]
    public void AnotherLauncherRunningHoldsThePatchUntilItHasEnded()
    {
        File.Copy("/bin/sleep", Path.Combine(_root, "updateprocess"));
        var other = Process.Start(Path.Combine(_root, "updateprocess"), "60");
        Write(Game, "readme.txt", "new");
        StartPlayer(StartCdn());

        WaitForDialog(Stages.UpdaterIsRunning);
        other.Kill();
        other.WaitForExit();
        Click("ErrorDialog");
        AssertInstalled();
    }

    [Fact]
    public void OutdatedLauncherShowsTheUpdateDialogAndDownloadsNothing()
    {
        Write(Site, "patcherversion.txt", "2");
        Write(Game, "readme.txt", "new");
        StartPlayer(StartCdn());

        WaitForDialog(Stages.OutdatedPatcher);
        Thread.Sleep(1000);
        Assert.DoesNotContain("Status: " + Stage.Strings[(int)Stages.GameVersion], Output());
        Assert.False(File.Exists(Path.Combine(Install, "readme.txt")));
    }

    [Fact]
    public void FileMissingOnTheServerIsRetriedOnClick()
    {
        Write(Game, "readme.txt", "new");
        Write(Game, "assetbundles/menu.bundle", "menu");
        var port = StartCdn();
        File.Move(Path.Combine(Game, "readme.txt"), Path.Combine(_root, "readme.txt"));
        StartPlayer(port);

        WaitForDialog(Stages.FileMismatchOnServer);
        File.Move(Path.Combine(_root, "readme.txt"), Path.Combine(Game, "readme.txt"));
        Click("ErrorDialog");
        AssertInstalled();
    }

    [Fact]
    public void CorruptDownloadIsRetriedOnClick()
    {
        Write(Game, "readme.txt", "new");
        var port = StartCdn();
        Write(Game, "readme.txt", "changed after the hash list was made");
        StartPlayer(port);

        WaitForDialog(Stages.FileMismatch);
        Write(Game, "readme.txt", "new");
        Thread.Sleep(500);
        Assert.Contains("Error: decompressed size: 36", Output());
        Assert.DoesNotContain("Status: " + Stage.Strings[(int)Stages.AllDone], Output());
        Click("ErrorDialog");
        AssertInstalled();
    }

    [Fact]
    public void NewsPanelShowsTheWantedEntriesAndOpensTheirLinks()
    {
        var items = new[] { "News", "Forum", "New Releases", "Coming Soon", "News", "News", "News" }.Select((category, i) =>
            "<item><title><![CDATA[Title&#8217;" + i + "]]></title><category>" + category + "</category><link>http://www.game.example/" + i +
            "</link><description><![CDATA[Body &#38; " + i + " &#x2014; &#top]]></description></item>");
        Write(Site, "feed/index.xml", "<rss><channel>" + string.Concat(items) + "</channel></rss>");
        StartPlayer(StartCdn());

        Click("NewsEntry(Clone) 2");
        WaitFor("OpenURL http://www.game.example/2", () => Click("NewsEntry(Clone) 2"));
        var shown = new[] { 0, 2, 3, 4, 5 };
        Assert.Equal(shown.Select(i => "Title: Title\u2019" + i), Output().Where(line => line.StartsWith("Title: ")));
        Assert.Equal(shown.Select(i => "Body: Body & " + i + " &#x2014; &#top"), Output().Where(line => line.StartsWith("Body: ")));
    }

    [Fact]
    public void CarouselOpensTheLinkOfTheImageShown()
    {
        Write(Site, "carousel.xml", "<carousel><image><url>http://www.game.example/one.png</url><link>http://www.game.example/one</link></image>" +
                                    "<image><url>http://www.game.example/two.png</url><link>http://www.game.example/two</link></image></carousel>");
        Write(Site, "one.png", "1");
        Write(Site, "two.png", "2");
        StartPlayer(StartCdn());

        // the images download side by side, so either may be shown first; then the other in turn
        WaitFor("OpenURL http://www.game.example/one", () => Click("Carousel"));
        WaitFor("OpenURL http://www.game.example/two", () => Click("Carousel"));
    }
}
