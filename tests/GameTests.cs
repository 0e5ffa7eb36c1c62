/*
 * Drives levels from the title through the scene: it presses tiles and buttons and lets game time
 * pass, then checks tile state, texts, Data.Instance and PlayerPrefs. A tile's name is its code
 * with the last digit replaced by its copy number, so the copies of code 110 are named 110 and
 * 111. Kind groups names by name / 10, or by name / 100 from 500 up. Most cases start with
 * OpenLevel, which already waits five seconds for the tiles to land, and play with TakePair or
 * TakeAll, so the level data decides each outcome.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : Launch
{
    static GameManager Game => Find("PanelGame").GetComponent<GameManager>();
    static PaiController Tile(string code) => Find("PanelPai/" + code).GetComponent<PaiController>();
    /// <summary>
    /// A tile counts as selected while its own Select child is active.
    /// </summary>
    static bool Selected(string code) => Find("PanelPai/" + code + "/Select").activeSelf;
    /// <summary>
    /// The score text is grouped with commas, as in 1,002, so the commas are stripped before
    /// parsing.
    /// </summary>
    static int Score => int.Parse(TextOf("PanelGame/TextScore").Replace(",", ""));

    // Level 1 taken pair by pair in the order its tiles lie ends at a dead end with 24 tiles gone;
    // level 2 clears.
    static void DeadEnd()
    {
        OpenLevel(1);
        TakeAll();
        Assert.Equal(24, Gone());
    }

    [Fact]
    public void G1_LevelOpensFromItsDataDroppingTilesOneByOne()
    {
        OpenSelect();
        Assert.True(Player.Press(LevelButton(1)));
        Player.Wait(1);
        // One second in, the tiles are still dropping: at least one is shown, but not all 36.
        Assert.InRange(Tiles().Count, 1, 35);
        Player.Wait(3.5f);
        var data = Project.GetLevelData(0);
        // Each 8-digit record after the 4-digit header ends in a 3-digit code at offset 9 + 8i. A
        // tile named 171 maps back to code 170, so the tiles shown must match the codes one for
        // one.
        Assert.Equal(Enumerable.Range(0, 36).Select(i => data.Substring(9 + 8 * i, 3)).OrderBy(c => c),
            Tiles().Select(t => t.name.Substring(0, 2) + "0").OrderBy(c => c));
        // A new level starts at score 0 with three hints and three undos.
        Assert.Equal(("1", "0", "3", "3"), (TextOf("PanelGame/TextLevel"), TextOf("PanelGame/TextScore"), TextOf("TextHint"), TextOf("TextUndo")));
        var time = int.Parse(TextOf("TextTime"));
        Player.Wait(2);
        // TextTime counts down by one for each second of game time.
        Assert.Equal(time - 2, int.Parse(TextOf("TextTime")));
    }

    [Fact]
    public void G2_FreeTilesSelectAndPairsOfAKindVanishAndScore()
    {
        OpenLevel(1);
        // A blocked tile has its Button disabled, so a press on it is refused.
        Assert.False(Player.Press(Tiles().First(t => !t.GetComponent<Button>().enabled).GetComponent<Button>()));
        Player.Press(Tile("110").GetComponent<Button>());
        // Pressing a selected tile a second time deselects it.
        Player.Press(Tile("110").GetComponent<Button>());
        Assert.False(Selected("110"));
        Player.Press(Tile("110").GetComponent<Button>());
        // 170 is a different kind from 110, so the selection moves to 170 and no pair is made.
        Player.Press(Tile("170").GetComponent<Button>());
        Assert.True(Selected("170") && !Selected("110"));
        // Data.Instance.time is the elapsed time, so 180 minus it is the time left. A pair pays
        // that once for each tile taken, two here.
        var left = 180 - Data.Instance.time;
        Player.Press(Tile("171").GetComponent<Button>());
        Assert.True(Tile("170").IsMatch && Tile("171").IsMatch);
        Assert.Equal(left * 2, Data.Instance.score);
    }

    [Fact]
    public void G3_HintLightsAFreePairThreeTimesALevel()
    {
        OpenLevel(1);
        // hints is the number of uses left after each press: 2, then 1, then 0.
        for (var hints = 2; hints >= 0; hints--)
        {
            Click("ButtonHint");
            var lit = Tiles().Where(t => t.transform.Find("Hint").gameObject.activeSelf).ToList();
            Assert.Equal(2, lit.Count);
            // The two lit tiles must be of one kind, and both must be free.
            Assert.True(Kind(lit[0]) == Kind(lit[1]) && lit.All(Free().Contains));
            Assert.Equal(hints.ToString(), TextOf("TextHint"));
        }
        Assert.False(Pressable("ButtonHint"));
    }

    [Fact]
    public void G4_UndoPutsBackTheLastPairThreeTimesALevel()
    {
        OpenLevel(1);
        Assert.False(Pressable("ButtonUndo"));
        for (var undos = 2; undos >= 0; undos--)
        {
            TakePair();
            TakePair();
            // The history ends with the names of the pair taken last, so these are the tiles the
            // undo should put back.
            var last = Tiles().Where(t => Data.Instance.history.EndsWith(t.name)).ToList();
            var gone = Gone();
            Click("ButtonUndo");
            Assert.Equal(gone - 2, Gone());
            Assert.True(last.All(Free().Contains));
            Assert.Equal(undos.ToString(), TextOf("TextUndo"));
        }
        Assert.False(Pressable("ButtonUndo"));
    }

    [Fact]
    public void G5_DeadEndRaisesTheBannerAndFailsWithNoUndoLeft()
    {
        DeadEnd();
        // At a dead end Give up becomes pressable and Hint does not.
        Assert.True(Pressable("ButtonGiveup") && !Pressable("ButtonHint"));
        Player.Wait(1);
        // After one second the impasse banner has moved to 72 above GameManager.PanelImpasseY.
        Assert.Equal(GameManager.PanelImpasseY + 72, Find("ImageImpasse").transform.localPosition.y);
        // The level stays open while undos remain.
        Assert.Equal(Data.PANEL_GAME, Data.Instance.panel);

        // Each undo returns a pair and TakeAll plays on to a dead end again. After the third undo
        // none is left, so the level fails.
        for (var undo = 0; undo < 3; undo++)
        {
            Click("ButtonUndo");
            TakeAll();
        }
        Player.Wait(3);
        Assert.Equal(Data.PANEL_RESULT, Data.Instance.panel);
        Assert.True(Shown("ImageFailed"));
    }

    [Fact]
    public void G6_GiveUpShowsTheLevelFailed()
    {
        DeadEnd();
        Click("ButtonGiveup");
        Player.Wait(1);
        Assert.True(Shown("ImageFailed") && !Shown("ImageCleared") && Shown("ButtonRestart"));
        // Giving up leaves no saved history for level index 0.
        Assert.Equal("", PlayerPrefs.GetString(Data.KEY_HISTORIES + 0));
    }

    [Fact]
    public void G7_PauseStopsTimeSavesAndOffersRetryAndBack()
    {
        OpenLevel(1);
        TakePair();
        Click("ButtonPause");
        var time = TextOf("TextTime");
        Player.Wait(3);
        Assert.True(Shown("PanelPause") && time == TextOf("TextTime"));
        // Restart quits, which saves PlayerPrefs. The one pair taken is kept as two 3-character
        // tile names, which gives a length of 6.
        Restart();
        Assert.Equal(6, PlayerPrefs.GetString(Data.KEY_HISTORIES + 0).Length);

        OpenLevel(1);
        Click("ButtonPause");
        // Retry starts the level over: no tiles gone, all hints back, and time running at scale 1
        // again.
        Click("ButtonRetry_en");
        Player.Wait(4);
        Assert.Equal(0, Gone());
        Assert.Equal("3", TextOf("TextHint"));
        Assert.Equal(1, Time.timeScale);

        TakePair();
        Click("ButtonPause");
        Click("PanelPause/ButtonBack");
        Player.Wait(1);
        Assert.Equal(Data.PANEL_SELECT, Data.Instance.panel);
        // The select marks level 1 as paused because the game was left with a pair taken.
        Assert.True(LevelButton(1).transform.Find("Pause").gameObject.activeSelf);
    }

    [Fact]
    public void G8_TimeRunningOutFailsTheLevel()
    {
        OpenLevel(1);
        // At 175 seconds the level is still open. By 180, the time limit, it has failed.
        Player.Wait(175);
        Assert.Equal(Data.PANEL_GAME, Data.Instance.panel);
        Player.Wait(5);
        Assert.Equal(Data.PANEL_RESULT, Data.Instance.panel);
        Assert.True(Shown("ImageFailed"));
    }

    [Fact]
    public void G9_ClearPaysTimeLimitPerTileAndUnusedHelpAndKeepsTheBest()
    {
        OpenLevel(2);
        TakeAll();
        var played = Data.Instance.score;
        Player.Wait(10);
        Assert.Equal(Data.PANEL_RESULT, Data.Instance.panel);
        // A clear pays 180 per tile for all 36 tiles, plus 1000 for each of the six unused hints
        // and undos: played + 6480 + 6000.
        Assert.Equal(played + 36 * 180 + 6 * 1000, Data.Instance.score);
        // Best scores are keyed by the 0-based level, so level 2 is stored under KEY_BESTSCORES +
        // 1.
        Assert.Equal(Data.Instance.score, PlayerPrefs.GetInt(Data.KEY_BESTSCORES + 1));
        Assert.True(Shown("ImageCleared") && Shown("ImageBest"));
        Assert.Equal(Data.Instance.score.ToString("#,0"), TextOf("PanelResult/TextScore"));
    }

    [Fact]
    public void G10_PausedGameOpensWhereItWasLeftAfterTheAppRestarts()
    {
        OpenLevel(1);
        TakePair();
        Player.Wait(3);
        var kept = (Data.Instance.history, Data.Instance.score, Data.Instance.time);
        // The app is sent to the background before it quits. Reopening level 1 must then restore
        // the history and score exactly.
        Player.Pause(true);
        Restart();
        OpenSelect();
        Player.Press(LevelButton(1));
        Player.Wait(0.5f);
        Assert.Equal((kept.history, kept.score), (Data.Instance.history, Data.Instance.score));
        // Time may move on by up to a second while the level reopens.
        Assert.InRange(Data.Instance.time, kept.time, kept.time + 1);
        Assert.Equal(2, Gone());
    }

    [Fact]
    public void FreeTilesAreUncoveredWithOneSideOpen()
    {
        foreach (var level in new[] { 1, 2, 3 })
        {
            Restart();
            OpenLevel(level);
            // copies counts the earlier tiles with the same code, so the nth copy of code 110 is
            // named 110 + n.
            var copies = new int[700];
            var data = Project.GetLevelData(level - 1);
            // Each record holds x and y as two digits each, then the floor z as one digit, then
            // the 3-digit code.
            var tiles = Enumerable.Range(0, 36).Select(i => data.Substring(4 + 8 * i, 8))
                .Select(r => (x: int.Parse(r.Substring(0, 2)), y: int.Parse(r.Substring(2, 2)), z: r[4] - '0', name: (int.Parse(r.Substring(5)) + copies[int.Parse(r.Substring(5))]++).ToString()))
                .ToList();
            // The loop first checks the fresh layout, then runs TakeAll and checks the tiles that
            // are left.
            for (var state = 0; state < 2; state++, TakeAll())
            {
                var left = tiles.Where(t => !Tile(t.name).IsMatch).ToList();
                // Side is true when a tile on the same floor stands at that x with its y within 1.
                bool Side(int x, int y, int z) => left.Any(u => u.z == z && u.x == x && System.Math.Abs(u.y - y) <= 1);
                // A tile is free when no tile on the floor above overlaps it within 1 in both x
                // and y, and it is not hemmed in at both x - 2 and x + 2.
                var free = left.Where(t => !left.Any(u => u.z == t.z + 1 && System.Math.Abs(u.x - t.x) <= 1 && System.Math.Abs(u.y - t.y) <= 1)
                    && !(Side(t.x - 2, t.y, t.z) && Side(t.x + 2, t.y, t.z)));
                Assert.Equal(free.Select(t => t.name).OrderBy(n => n), Free().Select(t => t.name).OrderBy(n => n));
            }
        }
    }

    [Fact]
    public void PairsMatchByFaceAndSeasonsOrFlowersByGroup()
    {
        OpenLevel(1);
        // OnClickPai is called by name, without the buttons. 110 and 160 are kinds 11 and 16, so
        // nothing goes.
        Game.OnClickPai("110");
        Game.OnClickPai("160");
        Assert.Equal(0, Gone());
        Game.OnClickPai("161");
        // Names from 500 up are grouped by hundreds, so 610 and 640 both fall in kind 6 and pair
        // though their faces differ.
        Game.OnClickPai("610");
        Game.OnClickPai("640");
        Assert.True(new[] { "160", "161", "610", "640" }.All(c => Tile(c).IsMatch) && !Tile("110").IsMatch);
    }

    [Fact]
    public void PairScoresTimeLeftTimesTilesTakenAndGivesTwoSecondsBack()
    {
        OpenLevel(2);
        Player.Wait(10);
        for (var taken = 2; taken <= 4; taken += 2)
        {
            var (score, time) = (Data.Instance.score, Data.Instance.time);
            TakePair();
            Assert.Equal(score + (180 - time) * taken, Data.Instance.score);
            Assert.Equal(time - 2, Data.Instance.time);
        }
    }

    [Fact]
    public void ClearBonusPaysOnlyHelpLeftAndALowerScoreKeepsTheBest()
    {
        // A stored best far above any score reached here must survive the clear.
        PlayerPrefs.SetInt(Data.KEY_BESTSCORES + 1, 999999);
        OpenLevel(2);
        // One hint and one undo are spent, so the bonus pays for only four unused helps, 4000.
        Click("ButtonHint");
        TakePair();
        Click("ButtonUndo");
        TakeAll();
        var played = Data.Instance.score;
        Player.Wait(10);
        Assert.Equal(played + 36 * 180 + 4 * 1000, Data.Instance.score);
        Assert.Equal(999999, PlayerPrefs.GetInt(Data.KEY_BESTSCORES + 1));
        Assert.True(Shown("ImageCleared") && !Shown("ImageBest"));
    }
}
