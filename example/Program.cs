/*
 * Runs the game from a console. Main loads the scene with flags taken from its arguments, and a
 * background thread copies raw key characters into a concurrent queue. The main loop drains that
 * queue each frame, steps the engine by a fixed 1/60 s, prints a status line and sleeps until the
 * next frame time, stopping once Engine.quit is set. The s, p, c, r and q keys click named
 * buttons; d and j become game keys that stay down until their repeats stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: loads the scene, runs about 60 frames a second until Quit, turns console
/// keys into clicks and game keys, and prints a status line once a second.
/// </summary>
public static class Program
{
    /// <summary>
    /// The engine is always stepped by this fixed amount, whatever time really passed.
    /// </summary>
    private const float FrameTime = 1f / 60f;
    // 终端没有松开事件：半秒内没有重复即视为松开
    private const double ReleaseAfter = 0.5;

    private static readonly Dictionary<char, string> clicks = new Dictionary<char, string>
    {
        { 's', "StartButton" }, { 'p', "PauseButton" }, { 'c', "ContinueButton" }, { 'r', "RestartButton" }, { 'q', "QuitButton" }
    };

    private static bool android;

    public static void Main(string[] args)
    {
        android = args.Contains("android");
        if (android)
        {
            Application.platform = RuntimePlatform.Android;
        }
        GameScene.Load(args.Contains("auto"));
        Console.WriteLine("Keys: s start, p pause, c continue, r restart, q quit; d jump or fly (hold), j attack.");

        ConcurrentQueue<char> keys = new ConcurrentQueue<char>();
        // As a background thread, it does not keep the process alive after the loop ends, even
        // while blocked reading a key.
        Thread reader = new Thread(() => ReadKeys(keys)) { IsBackground = true };
        reader.Start();

        // Maps each held game key to the clock time it was last seen.
        Dictionary<char, double> held = new Dictionary<char, double>();
        Stopwatch clock = Stopwatch.StartNew();
        double nextFrame = 0;
        double nextStatus = 1;
        while (!Engine.quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            while (keys.TryDequeue(out char key))
            {
                key = char.ToLowerInvariant(key);
                if (clicks.TryGetValue(key, out string button))
                {
                    Click(button);
                }
                else if (key == 'd' || key == 'j')
                {
                    // Only the first sighting sends a key down; repeats only refresh its time. For
                    // example, a d seen at 2.0 s and never again is released on the first frame
                    // after 2.5 s.
                    if (!held.ContainsKey(key))
                    {
                        GameKey(key, true);
                    }
                    held[key] = now;
                }
            }
            // ToList copies the expired keys first, so removing them from held does not break the
            // enumeration.
            foreach (char key in held.Keys.Where(k => now - held[k] > ReleaseAfter).ToList())
            {
                held.Remove(key);
                GameKey(key, false);
            }

            Engine.Step(FrameTime);
            if (now >= nextStatus)
            {
                // Adding 1, rather than setting now + 1, keeps status lines on whole seconds;
                // after a stall, one line prints per frame until it catches up.
                nextStatus += 1;
                Console.WriteLine(Status());
            }
            // nextFrame grows by a fixed step, so after a late frame no sleep happens and frames
            // run back to back until the schedule is met.
            nextFrame += FrameTime;
            double wait = nextFrame - clock.Elapsed.TotalSeconds;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }

    private static void ReadKeys(ConcurrentQueue<char> keys)
    {
        while (true)
        {
            if (Console.IsInputRedirected)
            {
                // With redirected input, end of input (-1) ends this thread, and the main loop
                // keeps running without keys.
                int c = Console.In.Read();
                if (c < 0)
                {
                    return;
                }
                keys.Enqueue((char)c);
            }
            else
            {
                keys.Enqueue(Console.ReadKey(true).KeyChar);
            }
        }
    }

    /// <summary>
    /// Clicks the named button only while it is shown and interactable.
    /// </summary>
    private static void Click(string name)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            // Every button with that name that passes the check is invoked, not only the first.
            if (button.name == name && button.interactable)
            {
                button.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The D and J keys, or on Android the on-screen buttons while they are shown.
    /// </summary>
    private static void GameKey(char key, bool down)
    {
        if (!android)
        {
            Engine.SetKey(key == 'd' ? KeyCode.D : KeyCode.J, down);
            return;
        }
        UIManager ui = UnityEngine.Object.FindObjectsOfType<UIManager>().FirstOrDefault();
        // On Android, keys arriving while the control panel is inactive in the hierarchy are
        // dropped, releases included.
        if (ui == null || !ui.PlayerControPanel.activeInHierarchy)
        {
            return;
        }
        if (key == 'd')
        {
            if (down)
            {
                ui.OnButtonDPressed();
            }
            else
            {
                ui.OnButtonDReleased();
            }
        }
        else if (down)
        {
            ui.OnButtonJPressed();
        }
        else
        {
            ui.OnButtonJReleased();
        }
    }

    private static string Status()
    {
        UIManager ui = UnityEngine.Object.FindObjectsOfType<UIManager>().FirstOrDefault();
        PlayerControl player = UnityEngine.Object.FindObjectsOfType<PlayerControl>().FirstOrDefault();
        MapControl map = UnityEngine.Object.FindObjectsOfType<MapControl>().FirstOrDefault();
        if (ui == null || player == null || map == null || AudioManager.audioBGM == null)
        {
            return "loading";
        }
        // For example, eState_Jump prints as Jump.
        string state = ((EState)player.stateMachine.currentStateType).ToString().Replace("eState_", "");
        return $"music {AudioManager.audioBGM.time:F1}s | score {ui.progressText.text} | {ui.bestScoreText.text} | player {state} | map {map.transform.position}";
    }
}
