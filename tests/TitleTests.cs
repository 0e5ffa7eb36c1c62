/*
 * Checks the title screen: the language chosen from the UI culture, the music and a mute kept
 * across launches, and the how-to and license panels. It also checks the store links written to
 * the console, the slide to the select, and the back key on every screen.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : Launch
{
    static AudioSource Music => Find("ProjectManager").GetComponents<AudioSource>()[0];

    [Fact]
    public void T1_TitleSpeaksTheMachinesLanguageWithPulsingBirdAndMusic()
    {
        Assert.False(Shown("ImageLogo_ja"));
        Assert.True(Shown("ButtonHowto_en") && !Shown("ButtonHowto_ja"));
        // The first AudioSource on ProjectManager plays the bgm clip unmuted.
        Assert.True(Music.isPlaying && Music.clip.name == "bgm" && !Music.mute);
        Assert.Equal(0, Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight);
        var bird = Find("ImageBird").GetComponent<Image>();
        Player.Wait(1);
        // One second in, the bird has faded below full alpha and grown past scale 1.
        Assert.True(bird.color.a < 1 && bird.transform.localScale.x > 1);

        var culture = CultureInfo.CurrentUICulture;
        // The culture is changed only around the restart and restored in finally, so later tests
        // see the machine's own culture. The scene reads it when it starts.
        CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
        try
        {
            Restart();
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
        Assert.True(Shown("ImageLogo_ja") && Shown("ButtonHowto_ja") && !Shown("ButtonHowto_en"));
    }

    [Fact]
    public void T2_SoundTurnsOffAndStaysOffAfterRestart()
    {
        Click("ButtonSoundOff");
        Assert.True(Music.mute);
        Player.Wait(1);
        // Sound effects are written to the console with ♪, so a muted press writes none.
        Assert.DoesNotContain("♪", Output(() => Click("ButtonHowto_en")));

        Restart();
        // The mute survives the quit and restart, so the sound-on button shows in place of
        // sound-off.
        Assert.True(Music.mute && Shown("ButtonSoundOn") && !Shown("ButtonSoundOff"));
        Click("ButtonSoundOn");
        Assert.False(Music.mute);
        Assert.Contains("♪ button", Output(() => Click("ButtonHowto_en")));
    }

    [Fact]
    public void T3_HowtoAndLicenseOpenAndClose()
    {
        Click("ButtonHowto_en");
        Assert.True(Shown("PanelHowto") && Shown("ImageHowto_en") && !Shown("ImageHowto_ja"));
        Click("PanelHowto/ButtonClose");
        Click("ButtonLicense");
        Assert.True(Shown("PanelLicense") && !Shown("PanelHowto"));
        Click("PanelLicense/ButtonClose");
        Assert.False(Shown("PanelLicense"));
    }

    [Fact]
    public void T4_CompanyAndAppButtonsOpenTheirStorePages()
    {
        // Output captures what each press writes to the console. The two app buttons must open
        // different pages.
        var pages = new[] { "ButtonCompany", "ButtonApp0", "ButtonApp1" }.Select(b => Output(() => Click(b))).ToList();
        Assert.Contains("open market://search?q=pub:", pages[0]);
        Assert.Contains("open market://details?id=", pages[1]);
        Assert.Contains("open market://details?id=", pages[2]);
        Assert.NotEqual(pages[1], pages[2]);
    }

    [Fact]
    public void T5_PlaySlidesToTheLevelSelect()
    {
        Click("ButtonPlay");
        Player.Wait(1);
        Assert.Equal(0, Find("PanelSelect").transform.localPosition.x);
        Assert.Equal(-1400, Find("PanelTitle").transform.localPosition.x);
        Assert.Equal(Data.PANEL_SELECT, Data.Instance.panel);
    }

    [Fact]
    public void P1_BackKeyGoesBackOnEachScreenButNotDuringASlide()
    {
        Click("ButtonPlay");
        // A back press during the slide is ignored, so the select still ends in place.
        Player.Back();
        Player.Wait(1);
        Assert.Equal(0, Find("PanelSelect").transform.localPosition.x);

        Assert.True(Player.Press(LevelButton(1)));
        Player.Wait(5);
        Player.Back();
        // In a game, back pauses it with time stopped, and a second press closes the pause.
        Assert.True(Shown("PanelPause") && Time.timeScale == 0);
        Player.Back();
        Assert.False(Shown("PanelPause"));

        TakeAll();
        Click("ButtonGiveup");
        Player.Wait(1);
        // From the result, back returns to the select, and the next back returns to the title.
        // From the title, back quits the app.
        Player.Back();
        Player.Wait(1);
        Assert.Equal(0, Find("PanelSelect").transform.localPosition.x);

        Player.Back();
        Player.Wait(1);
        Assert.Equal(0, Find("PanelTitle").transform.localPosition.x);
        Player.Back();
        Assert.True(Player.quitting);
    }
}
