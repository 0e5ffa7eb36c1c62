using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a new launch on a phone that never ran the game: PlayerPrefs empty, Data.Instance
// as new, and the scene built and started as the example does.
public abstract class Launch
{
    static Launch() => Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "tile-puzzle-tests.prefs"));

    protected Launch()
    {
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Start();
    }

    // The app quits (PlayerPrefs saved) and starts again.
    protected static void Restart()
    {
        Player.Quit();
        Player.Reset();
        Start();
    }

    static void Start()
    {
        var fresh = new Data();
        foreach (var field in typeof(Data).GetFields().Where(f => !f.IsStatic))
            field.SetValue(Data.Instance, field.GetValue(fresh));
        Scene.Start();
    }

    protected static GameObject Find(string path) => Scene.Find(path);
    protected static ProjectManager Project => Find("ProjectManager").GetComponent<ProjectManager>();
    protected static string TextOf(string path) => Find(path).GetComponent<Text>().text;
    protected static bool Shown(string path) => Find(path).activeInHierarchy;
    protected static bool Pressable(string path) => Find(path).GetComponent<Button>() is var b && b.enabled && b.interactable;

    protected static void Click(string path) => Assert.True(Player.Press(View.Button(path)), path + " can't be pressed");

    protected static string Output(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Best scores for those levels (0-based), as if cleared: 1000 plus the level.
    protected static void Clear(int first, int last)
    {
        for (var level = first; level <= last; level++)
            PlayerPrefs.SetInt(Data.KEY_BESTSCORES + level, 1000 + level);
    }

    protected static void OpenSelect()
    {
        Click("ButtonPlay");
        Player.Wait(1);
    }

    // From the title: the level button of that number on the page shown, then the tiles drop in.
    protected static void OpenLevel(int number)
    {
        OpenSelect();
        Assert.True(Player.Press(LevelButton(number)));
        Player.Wait(5);
    }

    protected static Button LevelButton(int number) => Player.SceneObjects()
        .First(o => o.name == "ButtonLevel(Clone)" && o.transform.Find("Number").GetComponent<Text>().text == number.ToString()).GetComponent<Button>();

    protected static List<PaiController> Tiles() => Find("PanelPai").transform.Cast<Transform>()
        .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<PaiController>()).ToList();

    protected static List<PaiController> Free() => Tiles().Where(t => !t.IsMatch && t.GetComponent<Button>().enabled).ToList();

    protected static int Gone() => Tiles().Count(t => t.IsMatch);

    protected static int Kind(PaiController tile) => int.Parse(tile.name) / (int.Parse(tile.name) >= 500 ? 100 : 10);

    // Presses the first free pair of a kind, in the order the tiles lie; false at a dead end.
    protected static bool TakePair()
    {
        var free = Free();
        var first = free.FirstOrDefault(a => free.Any(b => b != a && Kind(b) == Kind(a)));
        if (first == null)
            return false;
        Assert.True(Player.Press(first.GetComponent<Button>()));
        Assert.True(Player.Press(free.First(b => b != first && Kind(b) == Kind(first)).GetComponent<Button>()));
        return true;
    }

    protected static void TakeAll()
    {
        while (TakePair())
        {
        }
    }
}
