using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests share the program's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh, as the host does, in a working folder of its own with the
/// repository's config.json, and drives it by the host's commands.
/// </summary>
public abstract class Session : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("poem").FullName;

    protected Session()
    {
        Directory.SetCurrentDirectory(folder);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "config.json"), "config.json");
        Restart();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        Directory.Delete(folder, true);
    }

    protected static void Restart()
    {
        Brains.brain = null;
        Host.Start();
    }

    protected static string Run(params string[] commands) => string.Concat(commands.Select(Host.Run));
    protected static Poem Poem => Brains.brain.GetCurrentPoem();
    protected static GameObject Node(int index) => Poem.nodes[index].GetGameObject();
    protected static GameObject Panel(UIController.Panels panel) => UIController.instance.panels[(int)panel];
    protected static T Find<T>(string name) => Player.Objects.Single(g => g.name == name && g.activeInHierarchy).GetComponent<T>();

    protected static string[] Listed() => Player.Objects.Where(g => g.activeInHierarchy && g.GetComponent<LoadPoemButton>() != null)
        .Select(g => g.GetComponentInChildren<Text>().text).ToArray();

    protected static void Click(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Run(FormattableString.Invariant($"mouse {p.x} {p.y}"), "down 0", "up 0");
    }

    protected static void Click(int node) => Click(Node(node).transform.position);
    protected static void ClickBackground() => Run("mouse 5 5", "down 0", "up 0");

    // A new poem of that many nodes, each pair connected by C and a click
    protected static void MakePoem(int nodes, params (int from, int to)[] connections)
    {
        Run("press New");
        for (int i = 0; i < nodes; i++)
            Run("key shift+n");
        foreach (var (from, to) in connections)
        {
            Click(from);
            Run("key c");
            Click(to);
        }
    }

    protected static void Save(string title, string author = "", string year = "0") =>
        Run("key ctrl+s", "set Title " + title, "set Author " + author, "set Year " + year, "press Save");

    protected static void ToMenu() => Run("key escape", "press Cancel");

    // Opens a saved poem from the menu and waits out its credits
    protected static void Open(string menuButton, string title) => Run("press " + menuButton, "press " + title, "wait 9");
}
