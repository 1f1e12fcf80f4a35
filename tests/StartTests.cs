/*
 * Drives the start scene through the GameTest helpers (Load, StartGame, Run, RunTo, Click, Named,
 * Find) and checks observable behaviour end to end: the start-screen fade, map and parallax
 * scrolling tied to the music time, the score text, pause and continue, restart with persistent
 * managers, quit, the seventy-second finish that records a best score, and platform-dependent
 * layout.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartScreenFadesInAndEnablesStartAfterTwoSeconds()
    {
        // The stored 50 is not what the text shows after Load; the assertion pins a displayed best
        // of 0.
        PlayerPrefs.SetFloat("BestScore", 50);
        Load();
        Light2D light = Find<Light2D>();
        Text loading = Named<Text>("LoadingText");
        Assert.Equal("最高分: 0", Named<Text>("BestScoreText").text);
        Assert.False(Named<Button>("StartButton").interactable);

        // After 0.5 s the light and the loading text are partway through the fade. By 1.1 s the
        // light is at full intensity. By 2.1 s Start is clickable and the loading text no longer
        // exists.
        Run(0.5f);
        Assert.InRange(light.intensity, 0.3f, 0.9f);
        Assert.InRange(loading.color.a, 0.1f, 0.9f);
        Run(0.6f);
        Assert.Equal(1f, light.intensity);
        Run(1f);
        Assert.True(Named<Button>("StartButton").interactable);
        Assert.Null(Named<Text>("LoadingText"));
    }

    [Fact]
    public void StartPlaysTheMusicAtTheMapsTimeAndTheMapFollowsIt()
    {
        StartGame();
        Assert.True(AudioManager.audioButton.isPlaying);
        Assert.True(AudioManager.audioBGM.isPlaying);
        Assert.Equal(0f, AudioManager.audioBGM.time);
        Assert.Null(Named<Transform>("OpenPanel"));
        Assert.NotNull(Named<Button>("PauseButton"));
        Assert.NotNull(Named<Text>("ProgressText"));
        Assert.Equal(1f, BackGroundManager.backSpeed);
        Transform far = Named<Transform>("Far");

        Run(1.5f);
        Assert.Equal(1.5f, AudioManager.audioBGM.time, 3);
        // Trace: -0.96 * 120 / 60 * 1.5 = -2.88 units for the map. The Far layer at backSpeed 1
        // moves -0.2 * 1.5 = -0.3.
        Assert.Equal(-0.96f * 120 / 60 * 1.5f, Find<MapControl>().transform.position.x, 0.05);
        Assert.Equal(-0.2f * 1.5f, far.position.x, 0.02);
    }

    [Fact]
    public void TheScoreTextFollowsTheScoreAndTurnsRedWhenItDrops()
    {
        StartGame();
        Text text = Named<Text>("ProgressText");
        UIManager.currentScore = 30;
        // The text updates only after a frame runs.
        Engine.Step(Frame);
        Assert.Equal("30", text.text);
        Assert.Equal(Color.white, text.color);
        UIManager.currentScore = 20;
        Engine.Step(Frame);
        Assert.Equal("20", text.text);
        // A drop turns the text red, with green near 0. After 0.7 s both colour and scale are back
        // to normal.
        Assert.Equal(0f, text.color.g, 1);
        Run(0.7f);
        Assert.Equal(Color.white, text.color);
        Assert.Equal(Vector3.one, text.transform.localScale);
    }

    [Fact]
    public void PauseStopsMusicAndTimeUntilContinue()
    {
        StartGame();
        Run(0.5f);
        Click("PauseButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Named<Button>("QuitButton"));
        Assert.Null(Named<Button>("PauseButton"));
        float music = AudioManager.audioBGM.time;
        float mapX = Find<MapControl>().transform.position.x;
        // With timeScale 0, a second of Run moves neither the music time nor the map.
        Run(1f);
        Assert.Equal(music, AudioManager.audioBGM.time);
        Assert.Equal(mapX, Find<MapControl>().transform.position.x);

        Click("ContinueButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Named<Button>("QuitButton"));
        Run(0.5f);
        // The music resumes from the paused time, so 0.5 s later it reads music + 0.5.
        Assert.Equal(music + 0.5f, AudioManager.audioBGM.time, 3);
    }

    [Fact]
    public void RestartReloadsTheSceneKeepingOneAudioAndInputManager()
    {
        StartGame();
        AudioManager audio = AudioManager.Instance;
        RunTo(2f);
        Click("PauseButton");
        // Output captures the log while the restart runs, so the test can check that no error is
        // written.
        string output = Output(() =>
        {
            Click("RestartButton");
            Run(0.1f);
        });

        Assert.DoesNotContain("Error", output);
        Assert.Equal(0, UIManager.currentScore);
        Assert.Equal(0f, Find<MapControl>().transform.position.x);
        // AudioManager and AutoInputManager survive the reload as the same single instances, while
        // score, map position and timeScale reset.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AutoInputManager>());
        Assert.Same(audio, AudioManager.Instance);
        Assert.NotNull(Named<Button>("StartButton"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void QuitEndsTheLoop()
    {
        StartGame();
        Click("PauseButton");
        Click("QuitButton");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void AtSeventySecondsABeatenBestScoreIsKeptAndShownAfterTheReload()
    {
        StartGame();
        UIManager.currentScore = 40;
        // Jumping to 69.9 and running to 70.05 crosses the seventy-second end. The score of 40 is
        // saved as the best, and the pause button is removed.
        AudioManager.audioBGM.time = 69.9f;
        RunTo(70.05f);
        Assert.Equal(40f, PlayerPrefs.GetFloat("BestScore", 0));
        Assert.Null(Named<Button>("PauseButton"));
        Assert.InRange(Find<Light2D>().intensity, 0.5f, 1f);
        // About two seconds after the end the scene has reloaded, showing the new best and a score
        // back at 0.
        Run(2.1f);
        Assert.Equal("最高分: 40", Named<Text>("BestScoreText").text);
        Assert.Equal(0, UIManager.currentScore);

        // The wait covers the two-second delay before Start is clickable. The second run ends with
        // a score of 0, and the stored best stays 40.
        Run(2f);
        Click("StartButton");
        AudioManager.audioBGM.time = 69.9f;
        RunTo(70.05f);
        Assert.Equal(40f, PlayerPrefs.GetFloat("BestScore", 0));
    }

    [Fact]
    public void TheLayoutInsetsOnAndroidAndScalesOnDesktop()
    {
        // On Android at width 2400, the tip panel is inset 240 from the left and the pause panel
        // 240 from the right; 240 is a tenth of 2400.
        Application.platform = RuntimePlatform.Android;
        Screen.width = 2400;
        Load();
        RectTransform tip = Find<UIManager>().processTip.GetComponent<RectTransform>();
        RectTransform pause = Named<RectTransform>("PauseButtonPanel");
        Assert.Equal((RectTransform.Edge.Left, 240f, 360f), (tip.insetEdge, tip.inset, tip.rect.width));
        Assert.Equal((RectTransform.Edge.Right, 240f, 60f), (pause.insetEdge, pause.inset, pause.rect.width));

        foreach ((int width, int height, float scale) in new[] { (1920, 1080, 1f), (3841, 2159, 2f) })
        {
            // Reset runs before each reload so the scene sees the new screen size. 1920x1080
            // expects scale 1 and 3841x2159 expects 2.
            Engine.Reset();
            Screen.width = width;
            Screen.height = height;
            Load();
            Assert.Equal(scale, Find<CanvasScaler>().scaleFactor);
        }
    }
}
