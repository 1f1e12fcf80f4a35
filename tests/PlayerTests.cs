/*
 * Drives the player with D, which jumps and flies, and J, which attacks. Input comes from the
 * keyboard, the on-screen buttons and autoplay, and the tests check the state machine, position,
 * sounds and score. Several tests reset the engine midway to replay a case with one change. The
 * fly tests start in autoplay and switch it off at 11.5 s, so the test's own presses decide the
 * outcome.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void DJumpsToJumpPositionAndBackAndScoresAJumpMarkOnce()
    {
        StartGame();
        Transform player = Find<PlayerControl>().transform;
        Key(KeyCode.D, true);
        Key(KeyCode.D, false);
        Assert.Equal(EState.eState_Jump, State);
        Assert.True(AudioManager.jumpEmpty.isPlaying);
        // The two key frames count toward the rise, so the top is reached after jumpDuration in
        // all; a second jumpDuration brings the player back to the ground.
        Run(PlayerControl.jumpDuration - 2 * Frame);
        Assert.Equal(PlayerControl.jumpPosition.y, player.position.y, 3);
        Run(PlayerControl.jumpDuration);
        Assert.Equal(EState.eState_Run, State);
        Assert.Equal(0f, player.position.y);
        // A jump with no jump mark under it scores nothing.
        Assert.Equal(0, UIManager.currentScore);

        RunTo(3f);
        Assert.Equal(10, UIManager.currentScore);
        // D on the jump mark adds 10 and removes the mark, so a second D 0.6 s later adds nothing.
        Tap(KeyCode.D);
        Assert.Equal(20, UIManager.currentScore);
        Assert.Null(Named<JumpMark>("JumpMark"));
        Run(0.6f);
        Tap(KeyCode.D);
        Assert.Equal(20, UIManager.currentScore);

        // 空中在跳跃标记上再跳：第一跳的缓动不再拉回地面
        Engine.Reset();
        StartGame();
        player = Find<PlayerControl>().transform;
        RunTo(2.7f);
        Tap(KeyCode.D);
        RunTo(2.9f);
        Tap(KeyCode.D);
        // The first D at 2.7 s scores nothing and the second, on the mark, adds 10 to the coin's
        // 10.
        Assert.Equal(20, UIManager.currentScore);
        Run(0.35f);
        Assert.Equal(EState.eState_Jump, State);
        // At 0.35 s after the second jump, a height above 0.2 shows the second jump's motion is in
        // charge.
        Assert.True(player.position.y > 0.2f);
    }

    [Fact]
    public void JOpensTheHitboxBetweenTenAndFiftyPercentOfTheClipAndRestarts()
    {
        StartGame();
        PlayerControl player = Find<PlayerControl>();
        Animator animator = player.GetComponent<Animator>();
        Tap(KeyCode.J);
        Assert.Equal(EState.eState_Attack, State);
        Assert.True(AudioManager.attackEmpty.isPlaying);

        float firstOpen = -1;
        float lastOpen = -1;
        while (State == EState.eState_Attack)
        {
            // normalizedTime is read before each step, so firstOpen and lastOpen are the clip
            // fractions of the first and last frames after which the hitbox was enabled.
            float read = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            Engine.Step(Frame);
            if (player.attackCollider2D.enabled)
            {
                firstOpen = firstOpen < 0 ? read : firstOpen;
                lastOpen = read;
            }
        }
        Assert.InRange(firstOpen, 0.1f, 0.15f);
        Assert.InRange(lastOpen, 0.45f, 0.5f);
        Assert.False(player.attackCollider2D.enabled);
        Assert.Equal(EState.eState_Run, State);

        Tap(KeyCode.J);
        Run(0.1f);
        // A second J 0.1 s into an attack restarts the clip, so normalizedTime is back under 0.09
        // and the state stays Attack.
        Tap(KeyCode.J);
        Assert.InRange(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f, 0.09f);
        Assert.Equal(EState.eState_Attack, State);
    }

    [Fact]
    public void AnAttackEndingInTheAirFallsUntilGroundThenRuns()
    {
        StartGame();
        Transform player = Find<PlayerControl>().transform;
        Tap(KeyCode.D);
        Tap(KeyCode.J);
        RunWhile(() => State == EState.eState_Attack);
        // An attack that starts mid-jump ends in Fall with the player still above 0.1, and the
        // player lands within 0.3 s.
        Assert.Equal(EState.eState_Fall, State);
        Assert.True(player.position.y > 0.1f);
        Run(0.3f);
        Assert.Equal(EState.eState_Run, State);
        Assert.Equal(0f, player.position.y);
    }

    [Fact]
    public void DOnAFlyStartFliesTheMapUpTheSpanAndReleasingOnTheEndScores()
    {
        StartGame(true);
        RunTo(11.5f);
        AutoInputManager.Instance.isAutoPlay = false;
        Transform map = Find<MapControl>().transform;
        RunTo(12f);
        // Holding D on the fly start gives Fly and a score of 90. While D is held, the map, not
        // the player, moves, sitting 0.96 lower by 14 s; the release at the fly end adds 10 and
        // returns to Run.
        Key(KeyCode.D, true);
        Assert.Equal(EState.eState_Fly, State);
        Assert.Equal(90, UIManager.currentScore);
        RunTo(14f);
        Assert.Equal(-0.96f, map.position.y, 3);
        Key(KeyCode.D, false);
        Assert.Equal(100, UIManager.currentScore);
        Assert.Equal(EState.eState_Run, State);

        // 跳跃中起飞：跳跃的缓动不再移动飞行中的玩家
        Engine.Reset();
        StartGame(true);
        RunTo(11.5f);
        AutoInputManager.Instance.isAutoPlay = false;
        RunTo(11.75f);
        Tap(KeyCode.D);
        RunTo(11.85f);
        // The D tap at 11.75 s starts a jump, so this hold at 11.85 s takes off from mid-jump; at
        // 12.5 s the player is still flying at height 0.
        Key(KeyCode.D, true);
        Assert.Equal(EState.eState_Fly, State);
        RunTo(12.5f);
        Assert.Equal(EState.eState_Fly, State);
        Assert.Equal(0f, Find<PlayerControl>().transform.position.y);
    }

    [Fact]
    public void ReleasingBeforeTheFlyEndFallsIntoThePitAndCostsTen()
    {
        StartGame(true);
        RunTo(11.5f);
        AutoInputManager.Instance.isAutoPlay = false;
        Assert.Equal(80, Find<MapControl>().checkpointScore);
        RunTo(12f);
        Key(KeyCode.D, true);
        Run(0.5f);
        // This release 0.5 s into the flight comes before the fly end, so the player falls instead
        // of landing.
        Key(KeyCode.D, false);
        Assert.Equal(EState.eState_Fall, State);
        RunWhile(() => State == EState.eState_Fall);
        Assert.Equal(EState.eState_Dead, State);
        // The fall costs 10. Score and saved score both end at 70, the checkpoint's 80 less 10,
        // and the music is rewound to the checkpoint time.
        Assert.Equal(70, UIManager.currentScore);
        Assert.Equal(70, Find<MapControl>().checkpointScore);
        Assert.Equal(MapControl.checkPointTime, AudioManager.audioBGM.time);
    }

    [Fact]
    public void OnScreenButtonsPlayInBothModesAndTheAndroidPanelShowsWhilePlaying()
    {
        // Each mode runs on a fresh engine, with the UI button handlers called directly and one
        // frame stepped between press and release.
        foreach (bool autoPlay in new[] { false, true })
        {
            Engine.Reset();
            StartGame(autoPlay);
            UIManager ui = Find<UIManager>();
            ui.OnButtonJPressed();
            Engine.Step(Frame);
            ui.OnButtonJReleased();
            Assert.Equal(EState.eState_Attack, State);
            Run(0.5f);
            ui.OnButtonDPressed();
            Engine.Step(Frame);
            ui.OnButtonDReleased();
            Assert.Equal(EState.eState_Jump, State);
            // Off Android no PlayerControlPanel is found, so Named gives null.
            Assert.Null(Named<Transform>("PlayerControlPanel"));
        }

        Engine.Reset();
        Application.platform = RuntimePlatform.Android;
        StartGame();
        Assert.NotNull(Named<Transform>("PlayerControlPanel"));
        // On Android the panel is shown while playing, gone while paused, and back after Continue.
        Click("PauseButton");
        Assert.Null(Named<Transform>("PlayerControlPanel"));
        Click("ContinueButton");
        Assert.NotNull(Named<Transform>("PlayerControlPanel"));
    }

    [Fact]
    public void AttackAndJumpSoundsAreSilentOnlyInTheMuteZone()
    {
        StartGame(true);
        RunTo(16f);
        Assert.Equal(1f, AudioManager.jumpEmpty.volume);
        // By 18.2 s the player is mid-jump inside the mute zone. Attack and jump volumes are 0
        // there, but the death sound stays at 1, and both are back to 1 by 19.5 s.
        RunTo(18.2f);
        Assert.Equal(0f, AudioManager.attackEmpty.volume);
        Assert.Equal(0f, AudioManager.jumpEmpty.volume);
        Assert.Equal(1f, AudioManager.dead.volume);
        Assert.Equal(EState.eState_Jump, State);
        RunTo(19.5f);
        Assert.Equal(1f, AudioManager.attackEmpty.volume);
        Assert.Equal(1f, AudioManager.jumpEmpty.volume);
    }
}
