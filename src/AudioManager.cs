/*
 * Keeps one audio holder alive across scene loads and publishes its inspector-assigned sources and
 * tempo through static fields, so other scripts can reach them as AudioManager.audioBGM and the
 * like without holding a reference. The first instance to wake copies its fields into the statics
 * and survives later loads. Any later copy destroys itself, so the statics keep pointing at the
 * first one's sources. The two FX helpers switch only the attack and jump sources between silent
 * and full volume.
 */
using UnityEngine;
using DG.Tweening;
// 淡入淡出（可选）
using UnityEngine.UI;
// 想用 Image/Slider 时需要


public class AudioManager : MonoBehaviour
{
    //定义一个单例
    public static AudioManager Instance;

    /// <summary>
    /// Beats per minute of the background track, copied to the static BPM; MapControl divides by it
    /// to turn beats into seconds.
    /// </summary>
    public float BPM_Input;

    // BGM声音
    public AudioSource audioBGM_Input;
    
    // 按钮声音
    public AudioSource audioButton_Input;

    // 跳跃的播放器
    public AudioSource attackEmpty_Input;
    public AudioSource jumpEmpty_Input;
    public AudioSource dead_Input;

    /// <summary>
    /// Static mirrors of the inspector fields above, filled in the first instance's Awake.
    /// </summary>
    public static float BPM;
    public static AudioSource audioBGM;
    public static AudioSource audioButton;
    public static AudioSource attackEmpty;
    public static AudioSource jumpEmpty;
    public static AudioSource dead;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);

            BPM = BPM_Input;
            audioBGM = audioBGM_Input;
            audioButton = audioButton_Input;
            attackEmpty = attackEmpty_Input;
            jumpEmpty = jumpEmpty_Input;
            dead = dead_Input;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// Sets Instance only when it is empty, so an instance that already holds the role keeps it.
    /// </summary>
    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Only the attack and jump sources are zeroed; the background, button and death sources keep
    /// their volume, and unassigned sources are skipped by the null checks.
    /// </summary>
    public static void muteFXAudio()
    {
        if(attackEmpty != null)
        {
            attackEmpty.volume = 0f;
        }

        if(jumpEmpty != null)
        {
            jumpEmpty.volume = 0f;
        }
    }

    /// <summary>
    /// Restores a fixed volume of 1, not whatever level was set before muting.
    /// </summary>
    public static void unlockFXAudio()
    {
        if(attackEmpty != null)
        {
            attackEmpty.volume = 1f;
        }

        if(jumpEmpty != null)
        {
            jumpEmpty.volume = 1f;
        }
    }

    /// <summary>
    /// Runs once after the first scene's Awake (the attribute's default), so Instance is set here
    /// and every later scene load reaches OnSceneLoaded.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void RegisterSceneLoad()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += Instance.OnSceneLoaded;
    }
}
