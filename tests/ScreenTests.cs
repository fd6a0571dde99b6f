/*
 * Checks the menus, story, pause, settings, HUD and end screen through simulated keys and clicks.
 * Labels are matched by substring with Shows. Clicks use coordinates measured from the bottom of a
 * 1080-high screen, so positions measured from the top are turned into 1080 - y.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Example: MainRow(2) = 1080 - (540 + 166.15 + 41.5) ≈ 332.35, and MainRow(3) ≈ 249.27.
/// </summary>
public class ScreenTests
{
    // Menu rows from the bottom left: the main menu's row i is centred at 1080 - (540 + 83.08 i + 41.5).
    static float MainRow(int i) => 1080 - (540 + 1080 / 13f * i + 41.5f);

    [Fact]
    public void Job01_TitleMenu()
    {
        Title();
        Assert.True(Shows("Играть") && Shows("Управление") && Shows("Настройки") && Shows("Выход"));
        // Down selects the second item, which shows the controls. Esc returns before the click on
        // row 2 opens settings.
        Keys(1, "down"); Keys(1, "enter");
        Assert.True(Shows("Esc  —  пауза"));
        Keys(1, "esc");
        Click(960, MainRow(2));
        Frames(1);
        Assert.True(Shows("Музыка"));
    }

    [Fact]
    public void Job01_MenuWrapsUpToTheLastItem()
    {
        Title();
        // Up from the first item wraps to the last one, and Enter there requests quit.
        Keys(1, "up"); Keys(1, "enter");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Job02_StoryLineByLine()
    {
        Title();
        Keys(1, "enter");
        Assert.Equal(GameManager.State.Story, Gm.state);
        Frames(1);
        Assert.True(Shows("Самая длинная ночь в году."));
        // Six advances, each after 25 frames, finish the story and start play.
        for (int i = 0; i < 6; i++) { Frames(25); Keys(1, "space"); }
        Assert.Equal(GameManager.State.Play, Gm.state);
    }

    [Fact]
    public void Job02_StoryWaitsAndEscSkipsWithoutPausing()
    {
        Title();
        // The Space pressed right after Enter still leaves the first line showing.
        Keys(1, "enter"); Keys(1, "space");
        Frames(1);
        Assert.True(Shows("Самая длинная ночь в году."));
        Frames(20); Keys(1, "esc");
        Assert.Equal(GameManager.State.Story, Gm.state);
        // The first Esc, 21 frames in, keeps the story. The second Esc, 5 frames later, goes to
        // play and must not leave the game paused.
        Frames(5); Keys(1, "esc");
        Assert.Equal(GameManager.State.Play, Gm.state);
        Frames(1);
        Assert.False(Gm.paused);
    }

    [Fact]
    public void Job03_ControlsFromPause()
    {
        Start();
        Keys(1, "esc");
        // Three presses of S move from the first pause item to the fourth, which opens the
        // controls.
        for (int i = 0; i < 3; i++) Keys(1, "s");
        Keys(1, "enter"); Frames(1);
        Assert.True(Shows("Shift / X  —  вспышка-рывок") && Shows("Назад"));
        Keys(1, "esc"); Frames(1);
        Assert.True(Shows("Продолжить"));
    }

    [Fact]
    public void Job04_SettingsSteppedClickedAndSaved()
    {
        Title();
        Keys(1, "down"); Keys(1, "down"); Keys(1, "enter");
        // Left lowers the selected value to 90%, and after reloading this shows up as MusicMul
        // 0.9.
        Keys(1, "left"); Frames(1);
        Assert.True(Shows("90%"));
        // the effects bar: x 980..1554, 432..465 from the top
        Click(980 + 0.43f * 574, 1080 - 448);
        Frames(1);
        Assert.True(Shows("40%"));
        // Reloading the scene checks that both values were saved.
        Host.Load(0);
        Assert.Equal(0.9f, GameAudio.MusicMul, 3);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("vol_sfx", 1), 3);
    }

    [Fact]
    public void Job05_QuitEndsTheProgram()
    {
        Title();
        Click(960, MainRow(3));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Job06_PauseFreezesAndResumes()
    {
        Start();
        Keys(1, "esc");
        // Pause stops time and audio. Twenty frames of D must not move the flame.
        Assert.True(Gm.paused && Time.timeScale == 0 && AudioListener.pause);
        float x = X;
        Keys(20, "d");
        Assert.Equal(x, X);
        Assert.True(Shows("Пауза"));
        Keys(1, "enter");
        Assert.False(Gm.paused || AudioListener.pause);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job06_PauseRespawnsAtCheckpointAndGoesToTitle()
    {
        Start();
        P.Respawn(new Vector3(30, 81.7f));
        // The second pause item respawns the flame at the checkpoint and resumes. Up then selects
        // the entry that returns to the title with timeScale back at 1.
        Keys(1, "esc"); Keys(1, "down"); Keys(1, "enter");
        Assert.Equal(Gm.Checkpoint.x, X);
        Assert.False(Gm.paused);
        Keys(1, "esc"); Keys(1, "up"); Keys(1, "enter");
        Assert.Equal(GameManager.State.Title, Gm.state);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Job07_RestartReloads()
    {
        Start();
        var old = Gm;
        // R reloads, creating a new GameManager that starts on the title.
        Keys(1, "r");
        Assert.NotSame(old, Gm);
        Assert.Equal(GameManager.State.Title, Gm.state);
        Start(); Frames(1);
        Gm.Win();
        Keys(1, "enter");
        Assert.Equal(GameManager.State.Title, Gm.state);
    }

    [Fact]
    public void Job08_Hud()
    {
        Start(); Frames(1);
        Assert.True(Shows("Размер выбираешь сам"));
        // The first hint must be gone after 540 frames.
        Frames(9 * 60);
        Assert.False(Shows("Размер выбираешь сам"));
        P.Respawn(new Vector3(84, 81.7f)); Frames(1);
        Assert.True(Shows("Капли и лужи отнимают топливо"));
        F.Kill(); Frames(1);
        Assert.True(Shows("Погас…"));
    }

    [Fact]
    public void Job09_EndScreenShowsTimeAndDeaths()
    {
        Start();
        // One death before the goal, so the end label must report exactly 1 in that format.
        F.Kill(); Frames(80);
        Gm.JumpToZone(2); P.Respawn(new Vector3(415, 25.6f)); Frames(2);
        Assert.True(Shows("Продолжение следует"));
        Assert.Contains(Host.Labels, l => System.Text.RegularExpressions.Regex.IsMatch(l.text, @"^Время \d+ с · погасал 1 раз\(а\)"));
    }

    [Fact]
    public void Job09_FormatTime()
    {
        // Fractions are dropped, not rounded: 59.9 gives 59, and 125.9 splits into 2 minutes and 5
        // seconds.
        Assert.Equal("59 с", GameManager.FormatTime(59.9f));
        Assert.Equal("2 мин 5 с", GameManager.FormatTime(125.9f));
    }
}
