/*
 * Checks the automatic player in three ways. It reads the note events built from MIDI charts that
 * the test writes into StreamingAssets. It checks what is logged when a chart is missing or has no
 * notes. It runs a whole autoplay game. Each test loads the game scene through LoadChart or
 * StartGame, steps the engine frame by frame, and then reads AutoInputManager.Instance.noteEvents,
 * the score and the player state.
 */
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AutoplayTests : GameTest
{
    [Fact]
    public void AutoplayClearsTheLevelWithNoDeathAndEveryItemScored()
    {
        StartGame(true);
        // The scene's first frames must run before the event list is read; the level's chart gives
        // 18 events, the first a D press at 3 s.
        Run(0.1f);
        AutoInputManager.NoteEvent first = AutoInputManager.Instance.noteEvents[0];
        Assert.Equal(18, AutoInputManager.Instance.noteEvents.Count);
        Assert.Equal((3f, KeyCode.D, true), (first.triggerTime, first.keyCode, first.isPress));
        Assert.Equal(3.1f, AutoInputManager.Instance.noteEvents[1].triggerTime, 3);

        // This stops once the music passes 69.5 s, or after RunWhile's 6000-frame cap, and the
        // state is checked as dead on no frame in between.
        RunWhile(() =>
        {
            Assert.NotEqual(EState.eState_Dead, State);
            return AudioManager.audioBGM.time < 69.5f;
        });
        Assert.Equal(110, UIManager.currentScore);
        Assert.Equal(-GameScene.X(65f), Find<MapControl>().transform.position.x, 0.1);
    }

    [Fact]
    public void ChartNotesOfCDEFFrom60To71BecomeKeyEventsAtTheirSeconds()
    {
        // 480 ticks a quarter: 120 BPM until tick 1920 (2 s), then 60 BPM
        WriteChart("notes", (0, 59), (480, 60), (960, 62), (1440, 64), (1680, 67), (2400, 65), (2880, 72));
        LoadChart("notes");
        Run(0.2f);

        var events = AutoInputManager.Instance.noteEvents.Select(e => (e.triggerTime, e.keyCode, e.isPress)).ToArray();
        // With 480 ticks a quarter at 120 BPM, note 60 at tick 480 presses at 0.5 s, and its off
        // at 720 releases at 0.75 s. Note 65 at tick 2400 is 2 s plus one quarter at 60 BPM, so it
        // lands at 3 s and releases at 3.5 s. Notes 59, 67 and 72 give no events.
        Assert.Equal(new[]
        {
            (0.5f, KeyCode.J, true), (0.75f, KeyCode.J, false),
            (1f, KeyCode.D, true), (1.25f, KeyCode.D, false),
            (1.5f, KeyCode.F, true), (1.75f, KeyCode.F, false),
            (3f, KeyCode.K, true), (3.5f, KeyCode.K, false)
        }, events);
    }

    [Fact]
    public void AMissingChartLogsTheErrorAndPlaysNothingOnBothPlatforms()
    {
        string output = Output(() => LoadChart("missing"));
        Assert.Contains("Failed to load MIDI file.", output);
        Assert.Empty(AutoInputManager.Instance.noteEvents);

        // The platform is set after the Reset, so the next load takes the Android path and must
        // log the message in its other form.
        Engine.Reset();
        Application.platform = RuntimePlatform.Android;
        output = Output(() => LoadChart("missing"));
        Assert.Contains("Failed to load MIDI file: ", output);
        Assert.Empty(AutoInputManager.Instance.noteEvents);

        Engine.Reset();
        Application.platform = RuntimePlatform.Android;
        // An existing chart still loads on Android and gives the same 18 events.
        LoadChart("level");
        Run(0.2f);
        Assert.Equal(18, AutoInputManager.Instance.noteEvents.Count);
    }

    [Fact]
    public void AChartWithNoNotesWarnsOnceAndThrowsNothing()
    {
        WriteChart("empty");
        string output = Output(() =>
        {
            LoadChart("empty");
            Run(0.2f);
        });
        // Exactly one warning line is allowed, and the word Error must not appear, since the
        // stub's Debug.LogError prefixes that word.
        Assert.Single(output.Split('\n'), line => line.Contains("No notes found in the MIDI file."));
        Assert.DoesNotContain("Error", output);
    }

    private static void LoadChart(string fileName)
    {
        // The builder sets the MidDecoder's file before the scene runs. LoadScene only records the
        // request, so the single Step here is what performs the load.
        Engine.RegisterScene(GameScene.SceneName, () =>
        {
            GameScene.Build(true);
            Named<MidDecoder>("Midi").fileName = fileName;
        });
        SceneManager.LoadScene(GameScene.SceneName);
        Engine.Step(Frame);
    }

    /// <summary>
    /// Writes a chart of quarter-long notes to StreamingAssets, with a tempo change at tick 1920.
    /// </summary>
    private static void WriteChart(string name, params (long tick, int note)[] notes)
    {
        MidiEventCollection events = new MidiEventCollection(1, 480);
        events.AddTrack();
        events.AddEvent(new TempoEvent(500000, 0), 0);
        events.AddEvent(new TempoEvent(1000000, 1920), 0);
        foreach ((long tick, int note) in notes)
        {
            // Each note lasts 240 ticks, half a quarter, and its off event is added so every press
            // in the chart has a release.
            NoteOnEvent on = new NoteOnEvent(tick, 1, note, 100, 240);
            events.AddEvent(on, 0);
            events.AddEvent(on.OffEvent, 0);
        }
        events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 4000), 0);
        events.PrepareForExport();
        NAudio.Midi.MidiFile.Export(Path.Combine(Application.streamingAssetsPath, name + ".mid"), events);
    }
}
