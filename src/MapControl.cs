/*
 * Moves the map left as a function of music time so that the level stays on the beat. The map's x
 * is the anchor checkpoint's x minus speed times the seconds since that checkpoint, where speed
 * comes from units per beat and BPM. Checkpoints store the map position, music time, background
 * positions and score. On death the music is paused and rewound, the map and background tween
 * back, and the checkpoint's children are toggled off and on. A static flag lets other scripts
 * request one vertical tween sized by the last FlyStart.
 */
using UnityEngine;
using DG.Tweening;

public class MapControl : MonoBehaviour
{
    public VoidEventSO deadEvent;
    public PlayerControl playerControl;

    public BackGroundManager backGroundManager;

    public float unitsPerBP;

    public static Vector3 checkPointPosition;
    // 当前检查点的位置
    public static Vector3 currentCheckPointPosition;

    public static float checkPointTime;
    public static float currentCheckPointTime;

    private Transform _melodyList;

    public static float backMoveDuration;

    public static float flyX;
    public static float flyY;
    public static bool isMapMoveY;

    public float checkpointScore;

    private void Start()
    {
        // Speed in units per second: unitsPerBP 0.96 at 120 BPM gives 1.92.
        float speed = unitsPerBP * (AudioManager.BPM / 60f);


        // 设置检查点得分信息
        checkpointScore = 0f;


        //测试暂停播放
        AudioManager.audioBGM.Play();
        // Seeks the music to -x / speed, so that x = -speed × time holds at the start, then pauses
        // until StartGame. For example, x = -3.84 with speed 1.92 gives 2 s.
        AudioManager.audioBGM.time = -transform.position.x / speed;
        AudioManager.audioBGM.Pause();
    }

    private void OnEnable()
    {
        deadEvent.OnEventRaised += BackToCheckPoint;
    }

    private void OnDisable()
    {
        deadEvent.OnEventRaised -= BackToCheckPoint;
    }

    private void Update()
    {
        // 暂停播放
        if (!AudioManager.audioBGM.isPlaying || AudioManager.audioBGM.time > 65)
        {
            return;
        }

        // 获取当前音乐播放的真实时间
        float currentTime = AudioManager.audioBGM.time;

        var deltaTime = currentTime - currentCheckPointTime;
        float speed = unitsPerBP * (AudioManager.BPM / 60f);
        // Worked example: checkpoint x 0 at 10 s, current time 12 s and speed 1.92 give a target
        // of -3.84.
        float targetX = currentCheckPointPosition.x - speed * deltaTime;
        // A factor of deltaTime × 30 closes about 21% of the gap per frame at 144 fps. Mathf.Lerp
        // clamps the factor at 1, so below 30 fps the map lands right on target.
        transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetX, Time.deltaTime * 30), transform.position.y, transform.position.z);

        if (isMapMoveY)
        {
            MoveHeight();
        }
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }

    /// <summary>
    /// Makes the current position and music time the first checkpoint, then resumes the music that
    /// Start paused.
    /// </summary>
    public void StartGame()
    {
        // 记录起始点
        checkPointTime = AudioManager.audioBGM.time;
        checkPointPosition = transform.position;

        // 更新当前状态
        currentCheckPointPosition = checkPointPosition;
        currentCheckPointTime = checkPointTime;

        AudioManager.audioBGM.UnPause();
    }

    public void BackToCheckPoint()
    {
        // 先暂停背景
        // 因为背景是要做操作的
        transform.DOKill(false);


        //关闭BGM播放
        AudioManager.audioBGM.Pause();
        AudioManager.audioBGM.time = checkPointTime;

        // 死亡的音乐
        AudioManager.dead.Play();


        // 更新当前状态
        currentCheckPointPosition = checkPointPosition;
        // Update anchors on the current pair, which changes only here and in StartGame;
        // SetCheckPoint alone leaves Update using the older anchor.
        currentCheckPointTime = checkPointTime;


        //岛屿（主体部分）缓动 0.5-1.2
        backMoveDuration = Mathf.Min(Mathf.Max((checkPointPosition.x - transform.position.x) / 0.96f, 0.5f), 1.2f);
        backGroundManager.BackToPosition(backMoveDuration);

        // Tweening the full Vector3 also restores y after any height change. The music resumes
        // only after the map is back and the children have been reset.
        transform.DOMove(checkPointPosition, backMoveDuration)
            .OnComplete(() =>
            {
                ResetToCheckpoint();

                //重置后可以开启BGM播放
                AudioManager.audioBGM.UnPause();

            });

        //岛屿表面缓动
        playerControl.BackToOrignPosition();
    }

    public void MoveHeight()
    {
        // Seconds = |flyX / 0.96 × 60 / BPM|, so flyX 4.8 at 120 BPM gives 2.5 s. The move is
        // relative and shifts y by -flyY.
        float moveDuration = Mathf.Abs(flyX / 0.96f * (60f / AudioManager.BPM));
        transform.DOMoveY(-flyY, moveDuration).SetRelative();
        // Cleared at once, so Update starts only one tween per request.
        isMapMoveY = false;
    }


    // 移动的Map没办法使用脚本里面的Awake，Update。。。
    #region 扩展的Awake

    public void SetCheckPoint(Transform melodyListTransform)
    {
        //记录检查点当前坐标
        checkPointPosition = transform.position;
        // Saves the music time along with the position, so a death rewinds the track to the moment
        // this checkpoint was touched.
        checkPointTime = AudioManager.audioBGM.time;

        // 获取检查点物体
        _melodyList = melodyListTransform;

        //设置岛屿的检查点
        backGroundManager.SetCheckPointPosition();

        // 设置检查点得分信息
        checkpointScore = UIManager.currentScore;
    }

    public void ResetToCheckpoint()
    {
        // 还没经过检查点时没有要恢复的Task
        if (_melodyList == null)
        {
            return;
        }

        // 恢复管理的Task
        foreach (Transform task in _melodyList)
        {
            task.gameObject.SetActive(false);
        }
        foreach (Transform task in _melodyList)
        {
            task.gameObject.SetActive(true);
        }
    }

    #endregion

}
