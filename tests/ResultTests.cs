/*
 * Checks the result panel after a clear or a failure. It checks the level shown, that next opens
 * only once the level's page of 20 is all cleared, and restart after a failure. It also checks
 * that the ending is raised once all 100 levels are cleared.
 */
using UnityEngine;
using Xunit;

public class ResultTests : Launch
{
    /// <summary>
    /// The ten-second wait lets the result panel open after the last pair.
    /// </summary>
    static void ClearLevel(int number)
    {
        OpenLevel(number);
        TakeAll();
        Player.Wait(10);
    }

    [Fact]
    public void R1_ResultShowsTheLevelAndLetsTheNextOneOpenOnlyPastACompletePage()
    {
        ClearLevel(20);
        Assert.Equal("20", TextOf("PanelResult/TextLevel"));
        Assert.True(Shown("ImageCleared") && Shown("ImageBest") && Shown("PanelResult/TextScore") && !Shown("ButtonRestart"));
        // Level 20 is the only cleared level on the first page, so next stays locked.
        Assert.False(Pressable("ButtonNext_en"));
        Click("ButtonSelect_en");
        Player.Wait(1);
        Assert.Equal(Data.PANEL_SELECT, Data.Instance.panel);

        // With indexes 0 to 18 set and level 20 cleared again, the first page is complete.
        Clear(0, 18);
        Click("ButtonBack");
        Player.Wait(1);
        ClearLevel(20);
        Click("ButtonNext_en");
        Player.Wait(5);
        Assert.Equal("21", TextOf("PanelGame/TextLevel"));

        Click("ButtonPause");
        Click("ButtonRetry_en");
        // Waiting past the 180 seconds fails level 21, and a failure shows no score.
        Player.Wait(200);
        Assert.True(Shown("ImageFailed") && !Shown("PanelResult/TextScore"));
        Click("ButtonRestart");
        Player.Wait(5);
        Assert.Equal(Data.PANEL_GAME, Data.Instance.panel);
        Assert.Equal("21", TextOf("PanelGame/TextLevel"));
    }

    [Fact]
    public void R2_ClearingAllLevelsRaisesTheEndingAndTheLastLevelHasNoNext()
    {
        // Every level except level 2 is marked cleared, so clearing level 2 completes all 100.
        Clear(0, 0);
        Clear(2, 99);
        ClearLevel(2);
        Assert.True(Shown("PanelEnding") && !Shown("PanelEnding/ButtonApp"));
        // The ending's app button is hidden at first and can be pressed after this wait.
        Player.Wait(8);
        Assert.Contains("open market://details?id=", Output(() => Click("PanelEnding/ButtonApp")));
        Click("PanelEnding/ButtonClose");
        Assert.False(Shown("PanelEnding"));

        Click("ButtonSelect_en");
        Player.Wait(1);
        // Four page-ups reach the fifth page, which holds level 100.
        for (var page = 1; page < 5; page++)
        {
            Click("ButtonLevelUp");
            Player.Wait(1);
        }
        Assert.True(Player.Press(LevelButton(100)));
        Player.Wait(5);
        TakeAll();
        Click("ButtonGiveup");
        Player.Wait(10);
        Click("PanelEnding/ButtonClose");
        Assert.Equal("100", TextOf("PanelResult/TextLevel"));
        Assert.False(Pressable("ButtonNext_en"));
        Click("ButtonSelect_en");
        Player.Wait(1);
        Assert.Equal(Data.PANEL_SELECT, Data.Instance.panel);
    }
}
