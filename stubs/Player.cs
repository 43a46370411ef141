// Stand-in for Unity's player and the launcher's scene: builds the scene's objects, then runs frames
// (about 60 a second) until standard input ends. A line "click NAME [N]" sends OnClick to the N-th
// (first by default) active object of that name. The game's executable is the first argument.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Player
{
    public static void Main(string[] args)
    {
        var launcher = new GameObject("Launcher");
        var patcher = launcher.AddComponent<Patcher>();
        patcher.progressBar = Child<UISlider>(launcher, "ProgressBar");
        patcher.labelProgressText = Child<UILabel>(launcher, "Status");
        patcher.versionNumber = Child<UILabel>(launcher, "Version");
        patcher.progressMB = Child<UILabel>(launcher, "Progress");
        patcher.startButton = Child<LaunchAppOnClick>(launcher, "Start");
        patcher.startButton.appPath = args.FirstOrDefault();
        var dialog = patcher.errorDialog = Child<ErrorDialogPanel>(launcher, "ErrorDialog");
        dialog.title = Child<UILabel>(dialog.gameObject, "ErrorTitle");
        dialog.message = Child<UILabel>(dialog.gameObject, "ErrorMessage");
        dialog.gameObject.SetActive(false);

        var starter = new GameObject("Starter").AddComponent<Starter>();
        starter.newsPanel = Child<UIGrid>(starter.gameObject, "News").gameObject;
        starter.rssEntry = new GameObject("NewsEntry");
        var button = starter.rssEntry.AddComponent<RSSButton>();
        button.title = Child<UILabel>(starter.rssEntry, "Title");
        button.body = Child<UILabel>(starter.rssEntry, "Body");
        starter.rssEntry.AddComponent<OpenOnClick>();
        starter.carouselPanel = Child<CarouselManager>(starter.gameObject, "Carousel").gameObject;
        starter.carouselPanel.AddComponent<UITexture>();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            while (lines.TryTake(out var line))
                Click(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            MonoBehaviour.Frame();
            Thread.Sleep(16);
        }
    }

    static void Click(string[] words)
    {
        if (words.Length < 2 || words[0] != "click")
            return;
        var target = GameObject.All.Where(gameObject => gameObject.name == words[1] && gameObject.activeInHierarchy)
            .ElementAtOrDefault(words.Length > 2 ? int.Parse(words[2]) - 1 : 0);
        target?.SendMessage("OnClick");
    }

    static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }
}
