using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene on a fresh engine and drives it with frames, keys and
/// clicks.
/// </summary>
public abstract class GameTest
{
    protected const float Frame = 1f / 60f;

    protected GameTest()
    {
        Engine.Reset();
    }

    protected static void Load(bool autoPlay = false)
    {
        GameScene.Load(autoPlay);
        Engine.Step(Frame);
    }

    /// <summary>
    /// Loads the scene, waits for the start button and clicks it.
    /// </summary>
    protected static void StartGame(bool autoPlay = false)
    {
        Load(autoPlay);
        Run(2.1f);
        Click("StartButton");
    }

    protected static void Run(float seconds)
    {
        for (float t = 0; t < seconds - Frame / 2; t += Frame)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>
    /// Runs frames until the music reaches the given time, for at most 100 s.
    /// </summary>
    protected static void RunTo(float musicTime)
    {
        RunWhile(() => AudioManager.audioBGM.time < musicTime);
    }

    /// <summary>
    /// Runs frames while the condition holds, for at most 100 s.
    /// </summary>
    protected static void RunWhile(Func<bool> condition)
    {
        for (int frame = 0; frame < 6000 && condition(); frame++)
        {
            Engine.Step(Frame);
        }
    }

    protected static void Key(KeyCode key, bool down)
    {
        Engine.SetKey(key, down);
        Engine.Step(Frame);
    }

    protected static void Tap(KeyCode key)
    {
        Key(key, true);
        Key(key, false);
    }

    protected static void Click(string name)
    {
        Named<Button>(name).onClick.Invoke();
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
    }

    protected static T Named<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
    }

    /// <summary>
    /// What the engine and the scripts write to the console while the action runs.
    /// </summary>
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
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

    protected static EState State
    {
        get { return (EState)Find<PlayerControl>().stateMachine.currentStateType; }
    }
}
