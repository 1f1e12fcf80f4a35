/*
 * Stands in for Unity key input so that a chart of timed events can play the game. In auto mode,
 * Update walks a time-sorted list of press and release events against the background music clock
 * and writes each one into a virtual key table. The static GetKeyDown and GetKeyUp report edges by
 * comparing that table with a copy taken in LateUpdate; outside auto mode they fall through to
 * Input. A parallel pair of static tables tracks named UI buttons set through SetButtonState. All
 * four query methods return false while the background music is not playing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;

public class AutoInputManager : MonoBehaviour
{
    // 【单例模式】提供全局实例
    public static AutoInputManager Instance;

    [Header("自动模式设置")]
    public bool isAutoPlay; // 控制是否启用自动模拟输入

    // 【事件数据类】存储音符时间和要模拟的按键
    [System.Serializable]
    public class NoteEvent
    {
        public float triggerTime;    // 音符出现的时间点（秒）
        public KeyCode keyCode;      // 通常是 KeyCode.Space
        public bool isPress;         // 这里的布尔值用来区分是“按下”还是“松开”
    }

    // 【动态谱面】替换掉原来的 public NoteEvent[] noteEvents
    // 想要从 CSV 读取或者动态添加时间点，全靠它了
    public List<NoteEvent> noteEvents = new List<NoteEvent>();

    // 【核心状态字典】相当于虚拟的键盘现状
    // Key: 按键 (KeyCode.Space), Value: 是否按下 (true / false)
    private Dictionary<KeyCode, bool> autoKeyStates = new Dictionary<KeyCode, bool>();

    // 【核心缓存】相当于虚拟键盘的前一帧现状，用来计算 GetKeyDown 和 GetKeyUp
    private Dictionary<KeyCode, bool> _previousStates = new Dictionary<KeyCode, bool>();

    /// <summary>
    /// Index of the next unplayed event. It only moves forward, so each event fires once, in list
    /// order.
    /// </summary>
    private int _currentIndex = 0; // 当前处理到的音符索引

    void Awake()
    {
        // 单例初始化，确保全局只有一个实例，并且在切换场景时不会被摧毁
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            Application.targetFrameRate = 144;

            // Writes zero to the stored best score whenever the first instance wakes, so the value
            // does not carry over from an earlier run.
            PlayerPrefs.SetFloat("BestScore", 0);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // 【防坑设计】刚开始游戏时，先把音符按照时间从小到大排个序。
        // 万一你通过脚本添加了一个乱序的时间点，这行代码能保证程序的正常运转。
        noteEvents.Sort((a, b) => a.triggerTime.CompareTo(b.triggerTime));
    }

    void Update()
    {
        // 如果没开自动模式，或者音符已经走完了，直接收工
        if (!isAutoPlay || _currentIndex >= noteEvents.Count) return;

        // 获取当前音乐播放的真实时间
        float currentTime = AudioManager.audioBGM.time;
        var next = noteEvents[_currentIndex];

        // 只要当前音乐时间超过了音符的触发时间
        if (currentTime > next.triggerTime)
        {
            ProcessEvent(next);
            _currentIndex++; // 指向下一个审判时间
        }
    }

    // 所有脚本的读取工作全部挪到 LateUpdate 里，它们就能获取完美的 1-2 个帧间缓冲窗口了

    void LateUpdate()
    {
        // 模拟的键盘状态推入余晖缓冲区
        foreach (KeyCode key in Instance.autoKeyStates.Keys.ToList())
        {
            // After this copy, current equals previous for every virtual key. A press set in
            // Update reads as a down edge only until this copy runs.
            Instance._previousStates[key] = Instance.autoKeyStates[key];
        }

        // Button edges created by SetButtonState are cleared the same way at the end of the frame.
        foreach (string name in _buttonStates.Keys.ToList())
        {
            _prevButtonStates[name] = _buttonStates[name];
        }
    }

    // 【核心解析器】将“时间点”和“按键动作”转换为“当前按键状态”
    void ProcessEvent(NoteEvent e)
    {
        // A release stores false instead of deleting the key, so the next GetKeyUp sees current
        // false with previous true.
        autoKeyStates[e.keyCode] = e.isPress;

        // 如果这次操作是【松开按键】
        if (!e.isPress)
        {
            // 启动一个协程，在当前物理帧走完之后，自动把这个键状态抹掉（相当于真的抬起了手指）
            StartCoroutine(ClearKeyStateNextFrame(e.keyCode));
        }
    }

    // 【残影消除机制】让虚拟按键在执行完毕后自动复位
    // 真实等到帧尾执行，确保当前帧的所有脚本都已读取完毕，人类玩家最多只能阻塞到帧尾
    IEnumerator ClearKeyStateNextFrame(KeyCode key)
    {
        // This resumes after every LateUpdate, so the release edge has been readable for the whole
        // frame and previous already holds false.
        yield return new WaitForEndOfFrame();

        // 最后的安全检查：万一玩家碰巧【在 Space 还没被搓开时就好好地自己按了一下】，绝不干扰玩家
        if (autoKeyStates.ContainsKey(key) && autoKeyStates[key] == false)
        {
            autoKeyStates.Remove(key);         // 彻底清除模拟按键状态
            _previousStates.Remove(key);       // 焚毁缓冲字典里的残留记录
        }
    }

    // ========================================================
    // ⭐ 重写引擎底层输入API的钩子函数（让全局所有脚本畅通无阻的关键）
    // ========================================================

    #region static API
    public static bool GetKeyDown(KeyCode code)
    {
        // 音乐没在播放时不读取按键（断电防护）
        if (!AudioManager.audioBGM.isPlaying)
        {
            // Paused or stopped music counts as no input, which includes the pause during
            // MapControl's death rewind.
            return false;
        }


        if (Instance.isAutoPlay)
        {
            // 读取当前“虚拟键盘现状” - 读取前一帧残留的“虚拟键盘现状”
            bool currentValue = Instance.autoKeyStates.TryGetValue(code, out bool current) && current;
            // Worked example: a press event in Update gives current true and previous missing,
            // read as false, so the result is true. Once LateUpdate copies true into previous,
            // later frames return false.
            bool previousValue = Instance._previousStates.TryGetValue(code, out bool previous) && previous;

            // 当前是按下，前一帧没有按下
            return currentValue && !previousValue;
        }

        // 非自动模式，直接返回真实物理按键状态
        return Input.GetKeyDown(code);
    }

    public static bool GetKeyUp(KeyCode code)
    {
        if (!AudioManager.audioBGM.isPlaying)
        {
            return false;
        }

        if (Instance.isAutoPlay)
        {
            // 读取当前“虚拟键盘现状” - 读取前一帧残留的“虚拟键盘现状”
            bool currentValue = Instance.autoKeyStates.TryGetValue(code, out bool current) && current;
            // The up edge holds from the release event until LateUpdate copies false over
            // previous.
            bool previousValue = Instance._previousStates.TryGetValue(code, out bool previous) && previous;


            return !currentValue && previousValue;
        }

        return Input.GetKeyUp(code);
    }

    

    /// <summary>
    /// Ignores isAutoPlay and reads only the UI button tables; a missing name counts as not
    /// pressed.
    /// </summary>
    public static bool GetKeyDown(string buttonName)
    {
        // 音乐没在播放时不读取按键（断电防护）
        if (!AudioManager.audioBGM.isPlaying)
        {
            return false;
        }

        bool currentValue = _buttonStates.TryGetValue(buttonName, out bool current) && current;
        bool previousValue = _prevButtonStates.TryGetValue(buttonName, out bool previous) && previous;

        return currentValue && !previousValue;

    }

    public static bool GetKeyUp(string buttonName)
    {
        if (!AudioManager.audioBGM.isPlaying)
        {
            return false;
        }

        bool currentValue = _buttonStates.TryGetValue(buttonName, out bool current) && current;
        bool previousValue = _prevButtonStates.TryGetValue(buttonName, out bool previous) && previous;


        return !currentValue && previousValue;
    }

    /// <summary>
    /// Pushes the old value into previous before writing the new one. Pressing a name not seen
    /// before gives previous false and current true, which reads as a down edge until LateUpdate
    /// copies it.
    /// </summary>
    public static void SetButtonState(string buttonName, bool isPressed)
    {
        // 推入上一帧
        if (_buttonStates.ContainsKey(buttonName))
        {
            _prevButtonStates[buttonName] = _buttonStates[buttonName];
        }
        else
        {
            // 首次点击，前一帧默认为 false
            _prevButtonStates[buttonName] = false;
        }

        // 更新当前帧
        _buttonStates[buttonName] = isPressed;
    }

    #endregion

    #region static value

    // 专门用来存储所有 UI 按钮实时状态的静态字典
    private static Dictionary<string, bool> _buttonStates = new Dictionary<string, bool>();
    /// <summary>
    /// Static, so button states are shared across instances and survive scene loads.
    /// </summary>
    private static Dictionary<string, bool> _prevButtonStates = new Dictionary<string, bool>();

    #endregion
}
