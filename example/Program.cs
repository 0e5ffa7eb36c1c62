// The start: plays the Unity player's part. It builds the scene, starts it and reads one command a
// line (show, click X, wait S, back, pause, resume, create, quit); frames run only in wait.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

Scene.Start();
// Holds the buttons printed by the last show; click numbers count from 1 into this list, so before
// any show every number finds nothing.
var shown = new List<Button>();
const string Help = "Commands: show, click X (a number of the last show, or a button's name), wait S, back, pause, resume, create, quit.";
Console.WriteLine(Help);
string line;
while (!Player.quitting && (line = Console.ReadLine()) != null)
{
    // Splits into at most two words, so the rest of the line stays one argument; a blank line
    // gives no words and lands in case null.
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case null:
            break;
        case "show":
            shown = View.Show(Console.WriteLine);
            break;
        case "click" when words.Length == 2:
            // A number picks from the last show: click 2 takes shown[1], and 0 or a number past
            // its end gives null. Anything else is looked up as a name.
            var button = int.TryParse(words[1], out var number) ? shown.ElementAtOrDefault(number - 1) : View.Button(words[1]);
            if (button == null)
                Console.WriteLine("no such button on screen");
            else if (!Player.Press(button))
                Console.WriteLine(button.name + " can't be pressed now");
            break;
        // Invariant culture makes wait 0.5 mean half a second in any locale. A missing or
        // unparsable number falls to default and prints the help.
        case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
            Player.Wait(seconds);
            break;
        case "back":
            Player.Back();
            break;
        case "pause":
            Player.Pause(true);
            break;
        case "resume":
            Player.Pause(false);
            break;
        case "create":
            Scene.Find("LevelCreator").GetComponent<LevelCreator>().CreateLevelData();
            break;
        case "quit":
            Player.Quit();
            break;
        default:
            Console.WriteLine(Help);
            break;
    }
}
// When input ends without quit, Player.Quit is still called, which saves PlayerPrefs.
if (!Player.quitting)
    Player.Quit();
