/*
 * Checks the level select: five pages of 20 numbered buttons with best-score, clear and pause
 * marks read from PlayerPrefs, and paging that unlocks once a page is cleared. It also checks the
 * assist tint kept across launches, resetting a paused game and reopening the last one. Most cases
 * write PlayerPrefs through Clear or SetString before the select opens. After changing them, they
 * go back to the title and open the select again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectTests : Launch
{
    // A paused game of level 1 with one pair taken, then back to the select.
    static void LeavePausedGame()
    {
        OpenLevel(1);
        TakePair();
        Click("ButtonPause");
        Click("PanelPause/ButtonBack");
        Player.Wait(1);
    }

    [Fact]
    public void S1_HundredLevelsShowScoreClearAndPauseMarks()
    {
        Clear(2, 2);
        // A saved history for index 4 marks level 5 as paused, with no score.
        PlayerPrefs.SetString(Data.KEY_HISTORIES + 4, "110111");
        OpenSelect();
        var numbers = Enumerable.Range(0, 5).SelectMany(page => Find("PanelLevels" + (page + 1)).transform.Cast<Transform>())
            .Select(b => b.Find("Number").GetComponent<Text>().text);
        Assert.Equal(Enumerable.Range(1, 100).Select(n => n.ToString()), numbers);
        var three = LevelButton(3).transform;
        // Clear(2, 2) stores 1000 + 2 for level 3, which shows grouped as 1,002.
        Assert.Equal("1,002", three.Find("Score").GetComponent<Text>().text);
        Assert.True(three.Find("Clear").gameObject.activeSelf && !three.Find("Pause").gameObject.activeSelf);
        Assert.Equal("--", LevelButton(5).transform.Find("Score").GetComponent<Text>().text);
        Assert.True(LevelButton(5).transform.Find("Pause").gameObject.activeSelf);
        // Only level 3 of the first 20 is cleared, which gives 1 / 20.
        Assert.Equal("UNLOCK [1 / 20]", TextOf("TextUnlock"));

        Clear(0, 19);
        Click("ButtonBack");
        Player.Wait(1);
        OpenSelect();
        Assert.Equal("COMPLETE!", TextOf("TextUnlock"));
    }

    [Fact]
    public void S2_PageUpOnlyOnceThePageIsClearedAndDownFromTheSecond()
    {
        Clear(0, 18);
        OpenSelect();
        // With 19 of 20 cleared, page up stays locked, and the first page has no page down.
        Assert.False(Pressable("ButtonLevelUp") || Pressable("ButtonLevelDown"));
        Click("ButtonBack");
        Player.Wait(1);

        Clear(19, 19);
        OpenSelect();
        Click("ButtonLevelUp");
        Player.Wait(1);
        // The second page slides to y 0, and none of its levels is cleared yet.
        Assert.Equal(0, Find("PanelLevels2").transform.localPosition.y);
        Assert.Equal("UNLOCK [0 / 20]", TextOf("TextUnlock"));
        Assert.False(Pressable("ButtonLevelUp"));
        Click("ButtonLevelDown");
        Player.Wait(1);
        Assert.Equal(0, Find("PanelLevels1").transform.localPosition.y);
    }

    [Fact]
    public void S3_AssistColourCyclesIsKeptAndTintsBlockedTiles()
    {
        OpenSelect();
        var tints = Enumerable.Range(0, 5).Select(_ =>
        {
            Click("ButtonAssist");
            return Find("ButtonAssist").GetComponent<Image>().color;
        }).ToList();
        // Five presses give five different tints, and the fifth is a grey of 0.8.
        Assert.Equal(5, tints.Distinct().Count());
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f), tints[4]);
        // A sixth press wraps back to the first tint, and the restart must keep that tint.
        Click("ButtonAssist");

        Restart();
        OpenSelect();
        Assert.Equal(tints[0], Find("ButtonAssist").GetComponent<Image>().color);
        Assert.True(Player.Press(LevelButton(1)));
        Player.Wait(5);
        var blocked = Tiles().Where(t => !t.GetComponent<Button>().enabled).ToList();
        Assert.NotEmpty(blocked);
        // Tiles with a disabled button are the blocked ones, and they wear the chosen tint.
        Assert.All(blocked, t => Assert.Equal(tints[0], t.GetComponent<Image>().color));
    }

    [Fact]
    public void S4_EditShowsResetOverPausedGamesAndResetClearsIt()
    {
        LeavePausedGame();
        Click("ButtonEdit");
        // Only the paused level gets an active reset button, and its reset field holds the 0-based
        // level.
        var resets = Find("PanelEdit").transform.Cast<Transform>().Where(t => t.name == "ButtonReset" && t.gameObject.activeSelf).ToList();
        Assert.Single(resets);
        Assert.Equal(0, resets[0].GetComponent<ButtonLevelAndReset>().reset);
        Click("ButtonReset");
        Assert.Equal("", PlayerPrefs.GetString(Data.KEY_HISTORIES + 0));
        Assert.False(LevelButton(1).transform.Find("Pause").gameObject.activeSelf);
        Click("PanelEdit/ButtonClose");
        // With the history gone, Last has no game to open.
        Assert.False(Shown("PanelEdit") || Pressable("ButtonLast_en"));
    }

    [Fact]
    public void S5_LastOpensTheLastPausedGame()
    {
        OpenSelect();
        Assert.False(Pressable("ButtonLast_en"));
        Click("ButtonBack");
        Player.Wait(1);

        LeavePausedGame();
        Click("ButtonLast_en");
        Player.Wait(1);
        Assert.Equal(Data.PANEL_GAME, Data.Instance.panel);
        Assert.Equal("1", TextOf("PanelGame/TextLevel"));
        // The game reopens with the pair taken before pausing still gone.
        Assert.Equal(2, Gone());
    }

    [Fact]
    public void S6_BackSlidesToTheTitle()
    {
        OpenSelect();
        Click("ButtonBack");
        Player.Wait(1);
        Assert.Equal(0, Find("PanelTitle").transform.localPosition.x);
        Assert.Equal(Data.PANEL_TITLE, Data.Instance.panel);
    }

    [Fact]
    public void S7_LevelButtonOpensThatLevel()
    {
        OpenLevel(3);
        // Data.Instance.level is 0-based, while the button and the text show 3.
        Assert.Equal(2, Data.Instance.level);
        Assert.Equal(0, Find("PanelGame").transform.localPosition.x);
        Assert.Equal("3", TextOf("PanelGame/TextLevel"));
        Assert.Equal(36, Tiles().Count);
    }
}
