/*
 * Builds the game's whole scene in code: Load registers Build under SceneName and then loads that
 * name. Build creates the audio, input and MIDI objects, the player with its colliders and
 * effects, three background tile layers, the map with the level from BuildLevel, a global light,
 * the UI canvas and one object at the root. The two VoidEventSO instances made first in Build go
 * to every component below that takes a dead or hit event, so those components share them. Every
 * item placed by time goes through X, so its x is music time in seconds times 1.92.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Lays out the game's scene as the editor would, with plain objects and no art. The level moves
/// 1.92 units a second, so an item at local x = 1.92 * t meets the player at music time t.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Load uses this one constant both to register the builder and to load the scene, so the two
    /// names always match.
    /// </summary>
    public const string SceneName = "Main";
    /// <summary>
    /// Worked example: X(2f) = 1.92 × 2 = 3.84, so the coin placed at music time 2 s sits 3.84
    /// units right of its section's origin.
    /// </summary>
    public const float UnitsPerSecond = 1.92f;

    /// <summary>
    /// Registers the scene's builder and asks for it to load on the next frame.
    /// </summary>
    public static void Load(bool autoPlay)
    {
        // The lambda captures autoPlay, so the builder registered here runs Build with the flag of
        // this Load call.
        Engine.RegisterScene(SceneName, () => Build(autoPlay));
        SceneManager.LoadScene(SceneName);
    }

    /// <summary>
    /// Nothing here is looked up by name: every link between components is a field set from a
    /// local. Program later finds the buttons by the names given in this method.
    /// </summary>
    public static void Build(bool autoPlay)
    {
        // These are the only two event objects made; each deadEvent or hitEvent field set below,
        // here and in BuildLevel, gets one of them.
        VoidEventSO deadEvent = ScriptableObject.CreateInstance<VoidEventSO>();
        VoidEventSO hitEvent = ScriptableObject.CreateInstance<VoidEventSO>();

        // 音频
        GameObject audio = new GameObject("Audio");
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        // 120 a minute is 2 a second, and 2 times the unitsPerBP of 0.96 set on the map below is
        // the 1.92 of UnitsPerSecond.
        audioManager.BPM_Input = 120;
        // Each sound field gets its own AudioSource, five in all on one object, so no two sounds
        // share a source.
        audioManager.audioBGM_Input = audio.AddComponent<AudioSource>();
        audioManager.audioButton_Input = audio.AddComponent<AudioSource>();
        audioManager.attackEmpty_Input = audio.AddComponent<AudioSource>();
        audioManager.jumpEmpty_Input = audio.AddComponent<AudioSource>();
        audioManager.dead_Input = audio.AddComponent<AudioSource>();

        // autoPlay is used only here.
        new GameObject("AutoInput").AddComponent<AutoInputManager>().isAutoPlay = autoPlay;
        new GameObject("Midi").AddComponent<MidDecoder>().fileName = "level";

        // 玩家
        GameObject player = Make("Player", null, 0, 0);
        player.tag = "Player";
        PlayerControl playerControl = player.AddComponent<PlayerControl>();
        Animator animator = player.AddComponent<Animator>();
        // Each pair is a clip name and the length passed to AddClip, seven clips on the one
        // Animator.
        foreach ((string clip, float length) in new[] { ("Run", 0.5f), ("JumpUp", 0.25f), ("JumpDown", 0.25f), ("Fall", 0.5f), ("Attack", 0.4f), ("Fly", 0.5f), ("Dead", 0.8f) })
        {
            animator.AddClip(clip, length);
        }
        player.AddComponent<SpriteRenderer>();
        playerControl.hitEvent = hitEvent;
        // Capsule 0.3 wide and 0.7 tall with its centre 0.45 up, so it spans y 0.1 to 0.8 above
        // the player's origin.
        playerControl.bodyCollider2D = Box<CapsuleCollider2D>(player, 0.3f, 0.7f, 0.45f);
        GameObject ground = Make("Ground", player.transform, 0, 0);
        ground.tag = "PlayerGround";
        // Sensor 0.3 by 0.2 centred on the origin, spanning y -0.1 to 0.1, so it reaches just
        // below the body capsule's bottom.
        playerControl.groundCollider2D = Box<BoxCollider2D>(ground, 0.3f, 0.2f, 0);
        GameObject attack = Make("Attack", player.transform, 0, 0);
        attack.tag = "PlayerAttack";
        // Offsets are y 0.4, then x 0.5, so the 0.5 by 0.6 box spans x 0.25 to 0.75 and y 0.1 to
        // 0.7, right of the player.
        playerControl.attackCollider2D = Box<PolygonCollider2D>(attack, 0.5f, 0.6f, 0.4f, 0.5f);
        // Starts disabled, so the attack area overlaps nothing until other code turns it on.
        playerControl.attackCollider2D.enabled = false;

        // Made at the root and marked isPrefab, like the jump and fly particle objects below;
        // HitEffect receives it as hitEffectPrefab.
        GameObject hitEffectPrefab = Make("HitEffect", null, 0, 0);
        hitEffectPrefab.isPrefab = true;
        hitEffectPrefab.AddComponent<Animator>().AddClip("Hit", 0.3f);
        hitEffectPrefab.AddComponent<SpriteRenderer>();
        hitEffectPrefab.AddComponent<HitEffectPrefab>();
        // HitPoint sits at (0.5, 0.4) under the player, the same point as the attack collider's
        // centre.
        HitEffect hitEffect = Make("HitPoint", player.transform, 0.5f, 0.4f).AddComponent<HitEffect>();
        hitEffect.hitEvent = hitEvent;
        hitEffect.hitEffectPrefab = hitEffectPrefab;
        playerControl.jumpParticleObject = Make("JumpParticle", null, 0, 0);
        playerControl.jumpParticleObject.isPrefab = true;
        playerControl.flyParticleObject = Make("FlyParticle", null, 0, 0);
        playerControl.flyParticleObject.isPrefab = true;

        // 背景
        GameObject background = new GameObject("BackGround");
        BackGroundManager backGroundManager = background.AddComponent<BackGroundManager>();
        // Each layer is a child of BackGround holding a BackGroundControl and a Tilemap; moveSpeed
        // rises from 0.2 for far to 1 for front.
        backGroundManager.farTileMap = Layer(background, "Far", 0.2f);
        backGroundManager.midTileMap = Layer(background, "Mid", 0.5f);
        backGroundManager.frontTileMap = Layer(background, "Front", 1f);
        // Nine tiles, one per layer for each of the numbers 2 to 4; NewTile sets only their names.
        backGroundManager.frontTile2 = NewTile("front2");
        backGroundManager.midTile2 = NewTile("mid2");
        backGroundManager.farTile2 = NewTile("far2");
        backGroundManager.frontTile3 = NewTile("front3");
        backGroundManager.midTile3 = NewTile("mid3");
        backGroundManager.farTile3 = NewTile("far3");
        backGroundManager.frontTile4 = NewTile("front4");
        backGroundManager.midTile4 = NewTile("mid4");
        backGroundManager.farTile4 = NewTile("far4");
        backGroundManager.color1 = new Color(0.8f, 0.9f, 1f, 1);
        backGroundManager.color2 = new Color(1f, 0.85f, 0.7f, 1);
        backGroundManager.color3 = new Color(0.75f, 1f, 0.75f, 1);

        // 地图
        GameObject map = Make("Map", null, 0, 0);
        MapControl mapControl = map.AddComponent<MapControl>();
        mapControl.deadEvent = deadEvent;
        mapControl.playerControl = playerControl;
        mapControl.backGroundManager = backGroundManager;
        // 0.96 also equals X(0.5), half a second of travel, and the raise used in BuildLevel.
        mapControl.unitsPerBP = 0.96f;
        // The ground tilemap is a child of Map, not of BackGround, so it moves with the map's
        // transform.
        backGroundManager.groundTileMap = Make("GroundTiles", map.transform, 0, 0).AddComponent<Tilemap>();
        BuildLevel(map.transform, mapControl, backGroundManager, playerControl, deadEvent, hitEvent);

        // The light is referenced only through the UI manager's globalLight field.
        Light2D globalLight = new GameObject("Global Light").AddComponent<Light2D>();

        // 界面
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        UIManager ui = canvas.AddComponent<UIManager>();
        canvas.AddComponent<CanvasScaler>();
        ui.mapControl = mapControl;
        ui.deadEvent = deadEvent;
        ui.playerControl = playerControl;
        ui.globalLight = globalLight;
        // Of the top panels, only OpenPanel and PauseButtonPanel start active; PausePanel,
        // ProcessTip and PlayerControlPanel start hidden.
        ui.openPanel = Panel("OpenPanel", canvas, true);
        ui.startButton = AddButton("StartButton", ui.openPanel, ui.StartGame);
        // LoadingText is itself a panel carrying both a Text that reads Loading... and a
        // LoadingText component.
        ui.loadingText = Panel("LoadingText", ui.openPanel, true);
        ui.loadingText.AddComponent<Text>().text = "Loading...";
        ui.loadingText.AddComponent<LoadingText>();
        ui.bestScoreText = Panel("BestScoreText", ui.openPanel, true).AddComponent<Text>();
        ui.pausePanel = Panel("PausePanel", canvas, false);
        AddButton("ContinueButton", ui.pausePanel, ui.ContinueGame);
        AddButton("RestartButton", ui.pausePanel, ui.RestartGame);
        AddButton("QuitButton", ui.pausePanel, ui.QuitGame);
        ui.pauseButtonPanel = Panel("PauseButtonPanel", canvas, true);
        ui.pauseButtonPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 150);
        ui.pauseButton = AddButton("PauseButton", ui.pauseButtonPanel, ui.PauseGame).gameObject;
        // Hides only the button's object; PauseButtonPanel itself stays active.
        ui.pauseButton.SetActive(false);
        ui.processTip = Panel("ProcessTip", canvas, false);
        ui.processTip.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 100);
        ui.progressText = Panel("ProgressText", ui.processTip, true).AddComponent<Text>();
        // Starts at 0; Program prints this text as the score in its status line.
        ui.progressText.text = "0";
        ui.PlayerControPanel = Panel("PlayerControlPanel", canvas, false);
        // D and J get no listener because AddButton skips a null action; on Android, Program calls
        // UIManager's D and J press and release methods directly.
        AddButton("DButton", ui.PlayerControPanel, null);
        AddButton("JButton", ui.PlayerControPanel, null);

        // Placed at the root at (-3, 3), outside Map, so moving Map does not move it.
        CaiDan caiDan = Make("CaiDan", null, -3, 3).AddComponent<CaiDan>();
        caiDan.triggerTime = 30;
        caiDan.speed = 2;
    }

    /// <summary>
    /// Checkpoint A, a coin, a jump mark before a spike, three enemies; checkpoint B turns on the
    /// flight, the mute zone and the final checkpoint, on ground raised by the flight's height.
    /// </summary>
    private static void BuildLevel(Transform map, MapControl mapControl, BackGroundManager backGroundManager, PlayerControl playerControl, VoidEventSO deadEvent, VoidEventSO hitEvent)
    {
        // Top of the second ground; the final checkpoint, flight end, mute zone and second spike
        // are all lifted by it.
        const float raise = 0.96f;
        // The first ground runs from x -10 to X(12.1) = 23.232 with its top at 0. The second runs
        // from X(13.9) = 26.688 to X(72) = 138.24 with its top at 0.96, leaving a gap 3.456 wide.
        Ground(map, -10f, X(12.1f), 0);
        Ground(map, X(13.9f), X(72f), raise);
        // 飞行下方的坑
        GameObject pit = Make("Pit", map, (X(12.2f) + X(20f)) / 2, -2.5f);
        Box<BoxCollider2D>(pit, X(20f) - X(12.2f), 2f, 0);
        SpikeControl pitSpike = pit.AddComponent<SpikeControl>();
        pitSpike.deadEvent = deadEvent;
        pitSpike.playerControl = playerControl;

        Transform sectionA = Make("SectionA", map, 0, 0).transform;
        Transform sectionB = Make("SectionB", map, 0, 0).transform;
        // SectionB starts inactive while SectionA stays active; CheckPointB and CheckPointFinal
        // are both given SectionB.
        sectionB.gameObject.SetActive(false);
        // Checkpoints at music times 1, 10 and 21 s sit at x 1.92, 19.2 and 40.32; only the final
        // one stands on the raised ground.
        AddCheckPoint(map, "CheckPointA", 1f, 0, sectionA, mapControl, backGroundManager, false);
        AddCheckPoint(map, "CheckPointB", 10f, 0, sectionB, mapControl, backGroundManager, false);
        // AddCheckPoint set MelodyList to SectionB; here it is set back to null, so the final
        // checkpoint keeps only melodyListTransform.
        AddCheckPoint(map, "CheckPointFinal", 21f, raise, sectionB, mapControl, backGroundManager, true).MelodyList = null;

        // X(2) = 3.84, and 0.4 above the ground.
        GameObject coin = Make("Coin", sectionA, X(2f), 0.4f);
        Box<BoxCollider2D>(coin, 0.3f, 0.3f, 0);
        coin.AddComponent<SpriteRenderer>();
        coin.AddComponent<Coin>();
        // Jump mark at X(3) = 5.76 and spike at X(3.25) = 6.24.
        AddSpike(sectionA, 3f, 0, deadEvent, playerControl);
        // Enemies at music times 4.5, 6 and 8 s sit at x 8.64, 11.52 and 15.36.
        OneShot oneShot = AddEnemy(sectionA, "OneShot", 4.5f).AddComponent<OneShot>();
        oneShot.deadEvent = deadEvent;
        oneShot.hitEvent = hitEvent;
        TwoShot twoShot = AddEnemy(sectionA, "TwoShot", 6f).AddComponent<TwoShot>();
        twoShot.deadEvent = deadEvent;
        twoShot.hitEvent = hitEvent;
        // 0.48 is X(0.25), a quarter second of travel; OneShot gets no hitDistant here.
        twoShot.hitDistant = 0.48f;
        ThreeShot threeShot = AddEnemy(sectionA, "ThreeShot", 8f).AddComponent<ThreeShot>();
        threeShot.deadEvent = deadEvent;
        threeShot.hitEvent = hitEvent;
        threeShot.hitDistant = 0.48f;

        // X(14) = 26.88, 1.36 up, just past the raised ground's start at 26.688.
        GameObject flyEnd = Make("FlyEnd", sectionB, X(14f), raise + 0.4f);
        Box<BoxCollider2D>(flyEnd, 0.4f, 0.8f, 0);
        flyEnd.AddComponent<FlyEnd>();
        // X(12) = 23.04 is still on the first ground, which ends at 23.232, so the gap and the
        // pit's start lie between FlyStart and FlyEnd.
        GameObject flyStartObject = Make("FlyStart", sectionB, X(12f), 0.4f);
        Box<BoxCollider2D>(flyStartObject, 0.4f, 0.8f, 0);
        flyStartObject.AddComponent<SpriteRenderer>();
        FlyStart flyStart = flyStartObject.AddComponent<FlyStart>();
        flyStart.deadEvent = deadEvent;
        flyStart.flyEndTransform = flyEnd.transform;
        // Centre (31.68 + 36.48) / 2 = 34.08. The zone is 4.8 wide and 2 tall with its centre at
        // 1.96, so it covers y 0.96 to 2.96 and rests on the raised ground.
        GameObject mute = Make("MuteZone", sectionB, (X(16.5f) + X(19f)) / 2, raise + 1f);
        Box<BoxCollider2D>(mute, X(19f) - X(16.5f), 2f, 0);
        mute.AddComponent<MuteControl>();
        // Its jump mark at X(18) = 34.56 and its spike at 35.04 both fall inside the mute zone's x
        // range of 31.68 to 36.48.
        AddSpike(sectionB, 18f, raise, deadEvent, playerControl);
    }

    /// <summary>
    /// Local x at which an item meets the player at music time t.
    /// </summary>
    public static float X(float t)
    {
        return UnitsPerSecond * t;
    }

    private static GameObject Make(string name, Transform parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        // With a null parent, the object stays at the root and localPosition is its world
        // position; otherwise x and y are in the parent's space.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// offsetY comes before the optional offsetX; only the attack collider passes an x offset.
    /// </summary>
    private static T Box<T>(GameObject go, float width, float height, float offsetY, float offsetX = 0) where T : Collider2D, new()
    {
        T collider = go.AddComponent<T>();
        collider.size = new Vector2(width, height);
        collider.offset = new Vector2(offsetX, offsetY);
        return collider;
    }

    private static void Ground(Transform map, float from, float to, float top)
    {
        // Centre y is top - 0.5 and the box is 1 tall, so its upper edge is exactly top. For
        // example, top 0.96 gives a centre at 0.46 and a span from -0.04 to 0.96.
        GameObject ground = Make("Ground", map, (from + to) / 2, top - 0.5f);
        Box<BoxCollider2D>(ground, to - from, 1f, 0);
        ground.AddComponent<GroundControl>();
    }

    private static CheckPoint AddCheckPoint(Transform map, string name, float t, float y, Transform section, MapControl mapControl, BackGroundManager backGroundManager, bool isFinal)
    {
        GameObject go = Make(name, map, X(t), y);
        // The box is 0.4 wide and 2 tall with offset 1, so it spans y 0 to 2 above the
        // checkpoint's base.
        Box<BoxCollider2D>(go, 0.4f, 2f, 1f);
        Animator animator = go.AddComponent<Animator>();
        animator.AddClip("Close", 1f);
        animator.AddClip("Open", 1f);
        CheckPoint checkPoint = go.AddComponent<CheckPoint>();
        checkPoint.mapControl = mapControl;
        checkPoint.backGroundManager = backGroundManager;
        checkPoint.melodyListTransform = section;
        checkPoint.MelodyList = section.gameObject;
        checkPoint.isFinal = isFinal;
        checkPoint.vicePic = Make("VicePic", go.transform, 0, 1.5f);
        checkPoint.vicePic.AddComponent<SpriteRenderer>();
        checkPoint.vicePic.SetActive(false);
        return checkPoint;
    }

    /// <summary>
    /// A jump mark where D is pressed at time t, and a spike a quarter second after it.
    /// </summary>
    private static void AddSpike(Transform section, float t, float y, VoidEventSO deadEvent, PlayerControl playerControl)
    {
        // The mark box is 0.8 tall and centred 0.4 up, spanning y to y + 0.8. The spike's
        // 0.25-tall box with offset 0.125 spans y to y + 0.25. A quarter second is X(0.25) = 0.48
        // units.
        Box<BoxCollider2D>(Make("JumpMark", section, X(t), y + 0.4f), 0.4f, 0.8f, 0).gameObject.AddComponent<JumpMark>();
        GameObject spike = Make("Spike", section, X(t + 0.25f), y);
        Box<BoxCollider2D>(spike, 0.2f, 0.25f, 0.125f);
        SpikeControl spikeControl = spike.AddComponent<SpikeControl>();
        spikeControl.deadEvent = deadEvent;
        spikeControl.playerControl = playerControl;
    }

    private static GameObject AddEnemy(Transform section, string name, float t)
    {
        // AddEnemy takes no y, so every enemy stands at y 0, the first ground's top, with its
        // capsule spanning 0 to 0.6.
        GameObject enemy = Make(name, section, X(t), 0);
        enemy.AddComponent<SpriteRenderer>();
        Box<CapsuleCollider2D>(enemy, 0.3f, 0.6f, 0.3f);
        return enemy;
    }

    private static Tilemap Layer(GameObject background, string name, float moveSpeed)
    {
        GameObject layer = Make(name, background.transform, 0, 0);
        layer.AddComponent<BackGroundControl>().moveSpeed = moveSpeed;
        return layer.AddComponent<Tilemap>();
    }

    private static Tile NewTile(string name)
    {
        Tile tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name;
        return tile;
    }

    private static GameObject Panel(string name, GameObject parent, bool active)
    {
        // SetActive here affects only this object, but a hidden panel leaves its children inactive
        // in the hierarchy, which Program checks for PlayerControlPanel.
        GameObject panel = new GameObject(name, typeof(RectTransform));
        panel.transform.parent = parent.transform;
        panel.SetActive(active);
        return panel;
    }

    private static Button AddButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Panel(name, parent, true).AddComponent<Button>();
        // A null action adds no listener, which leaves DButton and JButton with none.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}
