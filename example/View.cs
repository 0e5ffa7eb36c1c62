// What a person sees now: the panel on screen (not those slid away, not level pages scrolled off),
// each active object with its text, and every button numbered, marked when it can't be pressed;
// tiles with their code, place and state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prints what is on screen as an indented outline and returns its buttons in print order, so the
/// number shown beside a button is its index in the list plus one. Show walks the Canvas panels
/// that sit near the centre, and Print recurses through their active children. A tile or a button
/// ends the descent at that node: a tile line gives its position and State, and a button line folds
/// in its active children's Describe text. Button reuses Show with a silent print to find a button
/// by path.
/// </summary>
public static class View
{
    public static List<Button> Show(Action<string> print)
    {
        var buttons = new List<Button>();
        // MovePanel turns the EventSystem off while panels slide, so this line marks a screen in
        // transit.
        if (!Scene.Find("EventSystem").activeSelf)
            print("(the screen takes no input now)");
        // Only a looping source that is playing counts as music; one-shot effects are not loops.
        var music = Scene.Find("ProjectManager").GetComponents<AudioSource>().FirstOrDefault(a => a.loop && a.isPlaying);
        if (music != null)
            print("music: " + music.clip.name + (music.mute ? " (muted)" : ""));
        // Panels sit 1400 units apart, so this keeps the centred one; in mid-slide, at x 700 and
        // -700, both print.
        foreach (Transform panel in Scene.Find("Canvas").transform)
            if (Math.Abs(panel.localPosition.x) < 1400)
                Print(panel.gameObject, "", buttons, print);
        return buttons;
    }

    // The button on screen whose path ends with the given names; the one drawn last when several do.
    public static Button Button(string path) =>
        Show(_ => { }).LastOrDefault(b => Scene.At(b.transform, path));

    static void Print(GameObject gameObject, string indent, List<Button> buttons, Action<string> print)
    {
        if (!gameObject.activeSelf || gameObject.GetComponent<CanvasGroup>() != null && Math.Abs(gameObject.transform.localPosition.y) >= 1200)
            return;
        var button = gameObject.GetComponent<Button>();
        var pai = gameObject.GetComponent<PaiController>();
        // The number is read before the Add below, so the first button is [1].
        var line = indent + (button != null ? "[" + (buttons.Count + 1) + "] " : "") + (pai != null ? "tile " + pai.name : Describe(gameObject));
        if (button != null)
            buttons.Add(button);
        if (pai != null)
            print(line + " at (" + pai.transform.localPosition.x + ", " + pai.transform.localPosition.y + ") " + State(pai, button));
        else if (button != null)
            print(line + string.Concat(gameObject.transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => ", " + Describe(c.gameObject)))
                + (button.enabled && button.interactable ? "" : "  (can't press)"));
        else
        {
            print(line);
            foreach (Transform child in gameObject.transform)
                Print(child.gameObject, indent + "  ", buttons, print);
        }
    }

    static string Describe(GameObject gameObject)
    {
        var text = gameObject.GetComponent<Text>();
        var image = gameObject.GetComponent<Image>();
        // Only pure white counts as untinted; alpha is ignored, so faded white shows no tint.
        var tinted = image != null && (image.color.r, image.color.g, image.color.b) != (1, 1, 1);
        return gameObject.name + (text != null ? " \"" + text.text + "\"" : "") + (tinted ? " tint " + image.color : "");
    }

    static string State(PaiController pai, Button button)
    {
        // A matched tile reports only "gone", without free or selected marks.
        if (pai.IsMatch)
            return "gone";
        // An enabled button reads as free, the same test Launch.Free uses.
        var states = new List<string> { button.enabled ? "free" : "blocked, tint " + pai.GetComponent<Image>().color };
        if (pai.transform.Find("Select").gameObject.activeSelf)
            states.Add("selected");
        if (pai.transform.Find("Hint").gameObject.activeSelf)
            states.Add("hinted");
        return string.Join(", ", states);
    }
}
