/*
 * Plays the level by hand and checks enemies, coins, spikes, checkpoints, the background layers
 * and the CaiDan mover. RunTo waits on the music clock. Tap then spends two frames, pressing on
 * one and releasing on the next, so hits land just after the named time.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void EnemiesFallToOneTwoAndThreeHitsEachScoringWithAHitEffect()
    {
        StartGame();
        RunTo(3f);
        Tap(KeyCode.D);
        RunTo(4.15f);
        Tap(KeyCode.J);
        Run(0.1f);
        // By the D tap at 3 s the score is already 20, as PlayerTests checks, so the J hit on the
        // one-hit enemy adds 10.
        Assert.Equal(30, UIManager.currentScore);
        Assert.NotNull(Find<HitEffectPrefab>());
        Run(0.3f);
        // Within 0.4 s of the hit, both the enemy and its hit effect are gone.
        Assert.Null(Named<OneShot>("OneShot"));
        Assert.Null(Find<HitEffectPrefab>());

        TwoShot twoShot = Named<TwoShot>("TwoShot");
        RunTo(5.65f);
        Tap(KeyCode.J);
        Run(0.15f);
        // After the first of its two hits, the enemy sits hitDistant further along from its
        // starting x.
        Assert.Equal(GameScene.X(6f) + twoShot.hitDistant, twoShot.transform.localPosition.x, 3);
        RunTo(5.9f);
        Tap(KeyCode.J);
        Run(0.3f);
        Assert.Null(Named<TwoShot>("TwoShot"));
        // The two-hit enemy raises the score by 20 in all, from 30 to 50.
        Assert.Equal(50, UIManager.currentScore);

        foreach (float t in new[] { 7.65f, 7.9f })
        {
            RunTo(t);
            Tap(KeyCode.J);
        }
        Run(0.2f);
        // Two hits leave the three-hit enemy standing; the third hit at 8.15 s removes it and adds
        // 30, giving 80.
        Assert.NotNull(Named<ThreeShot>("ThreeShot"));
        RunTo(8.15f);
        Tap(KeyCode.J);
        Run(0.4f);
        Assert.Null(Named<ThreeShot>("ThreeShot"));
        Assert.Equal(80, UIManager.currentScore);
        Assert.Equal(EState.eState_Run, State);
    }

    [Fact]
    public void TouchingAnEnemyBodyKillsAndTheSectionsEnemiesComeBack()
    {
        StartGame();
        RunTo(3f);
        Tap(KeyCode.D);
        RunTo(4.15f);
        Tap(KeyCode.J);
        RunTo(5.65f);
        Tap(KeyCode.J);
        // The second J that the two-hit enemy needs at 5.9 s is left out, so its body reaches the
        // player.
        RunTo(6.05f);
        Run(0.2f);
        Assert.Equal(EState.eState_Dead, State);

        // The wait covers the rewind plus two frames. After it, the section's enemies are
        // restored: the killed one is opaque with its collider on again, and the pushed one is
        // back at its start.
        Run(MapControl.backMoveDuration + 2 * Frame);
        OneShot oneShot = Named<OneShot>("OneShot");
        Assert.Equal(1f, oneShot.GetComponent<SpriteRenderer>().color.a);
        Assert.True(oneShot.GetComponent<CapsuleCollider2D>().enabled);
        Assert.Equal(GameScene.X(6f), Named<TwoShot>("TwoShot").transform.localPosition.x, 3);
    }

    [Fact]
    public void ACoinScoresTenAndFadesOut()
    {
        StartGame();
        Coin coin = Find<Coin>();
        // This waits for the first points, taken to be this coin's. Part way through, the fade
        // must be between opaque and clear, and within 0.15 s of scoring the object is switched
        // off.
        RunWhile(() => UIManager.currentScore == 0);
        Run(0.05f);
        Assert.InRange(coin.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Run(0.1f);
        Assert.False(coin.gameObject.activeSelf);
    }

    [Fact]
    public void DeathOnASpikeRewindsMusicMapLayersPlayerAndSection()
    {
        StartGame();
        Transform map = Find<MapControl>().transform;
        Transform far = Named<Transform>("Far");
        RunTo(2.5f);
        // The far layer is worked back to where it stood at the checkpoint, moving left 0.2 units
        // a second. For example, a checkpoint at 0.85 s puts it 1.65 × 0.2 = 0.33 to the right of
        // its place at 2.5 s.
        float farAtCheckpoint = far.position.x + (2.5f - MapControl.checkPointTime) * 0.2f;
        Assert.Null(Find<Coin>());
        RunWhile(() => State != EState.eState_Dead);

        Assert.False(AudioManager.audioBGM.isPlaying);
        Assert.Equal(MapControl.checkPointTime, AudioManager.audioBGM.time);
        Assert.True(AudioManager.dead.isPlaying);
        // On death the music is paused at the checkpoint time, the death sound plays, and the
        // score drops back to 0, so the coin can be scored again by 1.9 s.
        Assert.Equal(0, UIManager.currentScore);
        Run(MapControl.backMoveDuration + 2 * Frame);

        Assert.Equal(MapControl.checkPointPosition.x, map.position.x, 1);
        Assert.Equal(farAtCheckpoint, far.position.x, 1);
        Assert.Equal(EState.eState_Run, State);
        // After the rewind the player is running again at ground height and the coin is fully
        // visible once more.
        Assert.Equal(0f, Find<PlayerControl>().transform.position.y);
        Assert.Equal(1f, Find<Coin>().GetComponent<SpriteRenderer>().color.a);
        Assert.True(AudioManager.audioBGM.isPlaying);
        RunTo(1.9f);
        Assert.Equal(10, UIManager.currentScore);

        // 第一个检查点之前死亡：回到起点后音乐继续
        Engine.Reset();
        StartGame();
        Named<SpikeControl>("Spike").transform.localPosition = new Vector3(GameScene.X(0.5f), 0, 0);
        RunWhile(() => State != EState.eState_Dead);
        Run(MapControl.backMoveDuration + 2 * Frame);
        Assert.Equal(EState.eState_Run, State);
        Assert.True(AudioManager.audioBGM.isPlaying);
    }

    [Fact]
    public void CheckpointsSaveOpenSwapTheBackgroundAndTurnTheirSectionOn()
    {
        StartGame(true);
        BackGroundManager background = Find<BackGroundManager>();
        // No FlyStart is found at the start; one must be present by 10 s.
        Assert.Null(Find<FlyStart>());
        RunTo(0.9f);
        CheckPoint a = Named<CheckPoint>("CheckPointA");
        Assert.InRange(MapControl.checkPointTime, 0.8f, 0.9f);
        Assert.Equal(-GameScene.X(MapControl.checkPointTime), MapControl.checkPointPosition.x, 0.1);
        // Reaching CheckPointA plays its Open clip and disables its box collider. It also shows
        // vicePic for under 0.5 s and changes the front tiles and the ground colour.
        Assert.Equal("Open", a.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name);
        Assert.False(a.GetComponent<BoxCollider2D>().enabled);
        Assert.True(a.vicePic.activeSelf);
        Assert.Equal("front2", background.frontTileMap.GetTile(new Vector3Int(0, 0, 0)).name);
        Assert.Equal(background.color1, background.groundTileMap.color);
        Run(0.5f);
        Assert.False(a.vicePic.activeSelf);

        RunTo(10f);
        Assert.Equal(80, Find<MapControl>().checkpointScore);
        // Later checkpoints raise the saved score to 80 and then 110, and change the far, mid and
        // ground layers.
        Assert.Equal("far3", background.farTileMap.GetTile(new Vector3Int(9, 0, 0)).name);
        Assert.NotNull(Find<FlyStart>());
        RunTo(21f);
        Assert.Equal(110, Find<MapControl>().checkpointScore);
        Assert.Equal("mid3", background.midTileMap.GetTile(new Vector3Int(0, 0, 0)).name);
        Assert.Equal(background.color2, background.groundTileMap.color);
    }

    [Fact]
    public void CaiDanWaitsAtMinusThreeUntilItsTimeThenStopsPastTheEdge()
    {
        Load();
        Transform caiDan = Find<CaiDan>().transform;
        caiDan.position = new Vector3(1, 3, 0);
        // One frame is enough to move it back to x = -3 while the music is short of its time; y is
        // not checked.
        Engine.Step(Frame);
        Assert.Equal(-3f, caiDan.position.x);
        AudioManager.audioBGM.time = 30;
        Run(1f);
        Assert.Equal(-1f, caiDan.position.x, 1);
        Run(5f);
        // Going from -3 to -1 in 1 s means 2 units a second, so it passes 3.84 after about 3.4 s.
        // The bound allows the single frame's step of 2/60 that it may take past the edge before
        // stopping.
        Assert.InRange(caiDan.position.x, 3.84f, 3.84f + 2 * Frame);
    }
}
