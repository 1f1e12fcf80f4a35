/*
 * Drives the game's UI from the title screen through play and pause to the end of a run, and
 * reloads the scene to restart. Awake resets shared state, fades the global light in and lays out
 * panels for the platform. Update watches the static currentScore, animates the score label
 * whenever it changes, and ends the run once the background music passes 70 seconds. PlayerDead is
 * raised through a VoidEventSO and rolls the score back from the map's checkpoint. GameEnd saves a
 * new best score to PlayerPrefs, fades the light out and reloads the scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;
using DG.Tweening;    // 引用DOTween

public class UIManager : MonoBehaviour
{
    public MapControl mapControl;
    public VoidEventSO deadEvent;
    public PlayerControl playerControl;

    public Light2D globalLight;

    public GameObject openPanel;
    public GameObject pausePanel;

    public GameObject PlayerControPanel;

    public GameObject pauseButton;
    public GameObject processTip;
    public GameObject pauseButtonPanel;

    // tween的声明
    public float shakeDuration = 0.2f;
    public float shakeStrength = 1.5f;
    public float scaleUpFactor = 1.5f;
    public float scaleBackDuration = 0.3f;

    public Button startButton;
    public GameObject loadingText;
    public Text bestScoreText;
    public Text progressText;
    /// <summary>
    /// Static, so it survives scene reloads; Awake sets it back to 0 each time the scene loads.
    /// </summary>
    public static float currentScore = 0;
    public float processNumber = 0;

    void Awake()
    {
        // When more than one UIManager is found, this one destroys itself before touching any
        // shared state.
        if (FindObjectsOfType<UIManager>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        // 调整内存分配，确保不超过或过于接近内存限制
        DOTween.Init().SetCapacity(500, 50);  // 调整缓存设置
        DOTween.defaultAutoKill = true;  // 默认启用自动销毁，减少残留的Tween对象
        startButton.interactable = false;
        bestScoreText.text = "最高分: " + PlayerPrefs.GetFloat("BestScore", 0).ToString();
        currentScore = 0;
        globalLight.intensity = 0;
        // Time.timeScale is global and outlives a scene load, so a restart from the pause panel,
        // which set it to 0, would otherwise start frozen.
        Time.timeScale = 1;
        // Fades the light from 0 up to full intensity over one second as the scene opens.
        DOTween.To(() => globalLight.intensity, x => globalLight.intensity = x, 1, 1);

        // 根据不同平台，对部分UI界面进行排版
        if (Application.platform == RuntimePlatform.Android)
        {
            // Insets the panel from the left edge by half of any width beyond 1920 and shrinks it
            // by the same amount; for example, at 2400 pixels wide the integer division gives an
            // inset of 240.
            processTip.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, (Screen.width - 1920) / 2, processTip.GetComponent<RectTransform>().rect.width - (Screen.width - 1920) / 2);
            pauseButtonPanel.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, (Screen.width - 1920) / 2, pauseButtonPanel.GetComponent<RectTransform>().rect.width - (Screen.width - 1920) / 2);
        }
        else
        {
            CanvasScaler scaler = GetComponent<CanvasScaler>();

            // Only these two resolutions change the scale factor; any other size keeps the
            // scaler's configured value.
            if (IsResolution(1920, 1080))
            {
                scaler.scaleFactor = 1f;
            }
            else if (IsResolution(3840, 2160))
            {
                scaler.scaleFactor = 2f;
            }
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the event asset, which outlives
        // the scene, from calling a destroyed manager.
        deadEvent.OnEventRaised += PlayerDead;
    }

    void OnDisable()
    {
        deadEvent.OnEventRaised -= PlayerDead;
    }

    void Update()
    {
        // Each coroutine waits two seconds and then enables the start button and hides the loading
        // text.
        StartCoroutine(WaitAndExecute());
        // The label's text serves as the last shown score, so a change is found by comparing
        // strings and the old value is parsed back from it.
        if(progressText.text != currentScore.ToString())
        {
            int preScore = int.Parse(progressText.text);
            Color previousColor = progressText.color;
            progressText.text = currentScore.ToString();

            // Stops any running scale or color tweens on the label so a new change does not stack
            // on a half-finished animation.
            progressText.transform.DOKill();
            progressText.DOKill();

            // 创建DOTween动画序列
            Sequence scoreUpdateSequence = DOTween.Sequence();
            scoreUpdateSequence.Append(progressText.transform.DOScale(scaleUpFactor, shakeDuration).SetEase(Ease.OutBack))  // 放大
                               .Append(progressText.transform.DOScale(1, scaleBackDuration).SetEase(Ease.OutBack));  // 缩小回原始大小


            // Only when the score drops, the label turns red and Join runs the fade back to its
            // old color alongside the scale-back step, over 0.5 seconds with the default
            // durations.
            if (currentScore < preScore)
            {
                // 如果分数减少，文字颜色变为红色，然后快速恢复
                progressText.color = Color.red;
                scoreUpdateSequence.Join(progressText.DOColor(previousColor, shakeDuration + scaleBackDuration));  // 恢复原始颜色
            }

            scoreUpdateSequence.Play();  // 播放动画序列
        }

        // Once the background music has played for 70 seconds the run ends; this check repeats
        // every frame.
        if (AudioManager.audioBGM.time >= 70)
        {
            GameEnd();
        }
    }

    void OnDestroy()
    {
        DOTween.Kill(progressText);
        DOTween.Kill(globalLight);
        DOTween.Clear(false);
    }

    bool IsResolution(int targetWidth, int targetHeight)
    {
        // Allows one pixel of slack on each axis, so 1921×1080 still counts as 1920×1080.
        return Mathf.Abs(Screen.width - targetWidth) <= 1 && Mathf.Abs(Screen.height - targetHeight) <= 1;
    }

    IEnumerator WaitAndExecute()
    {
        yield return new WaitForSeconds(2f);
        startButton.interactable = true;
        loadingText.SetActive(false);
    }

    // 游戏内按钮触发事件的写法
    public void OnButtonDPressed()
    {
        AutoInputManager.SetButtonState("D", true);
    }

    public void OnButtonDReleased()
    {
        AutoInputManager.SetButtonState("D", false);
    }

    public void OnButtonJPressed()
    {
        AutoInputManager.SetButtonState("J", true);
    }

    public void OnButtonJReleased()
    {
        AutoInputManager.SetButtonState("J", false);
    }

    public void StartGame()
    {
        AudioManager.audioButton.Play();
        mapControl.StartGame();
        openPanel.SetActive(false);
        pauseButton.SetActive(true);
        processTip.SetActive(true);
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayerControPanel.SetActive(true);
        }
        BackGroundManager.backSpeed = 1;
        // A zero-duration fade makes the player sprite fully opaque at once.
        playerControl.gameObject.GetComponent<SpriteRenderer>().DOFade(1, 0);
    }

    public void PauseGame()
    {
        AudioManager.audioButton.Play();
        Time.timeScale = 0;
        AudioManager.audioBGM.Pause();
        pauseButton.SetActive(false);
        pausePanel.SetActive(true);
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayerControPanel.SetActive(false);
        }
    }

    public void ContinueGame()
    {
        AudioManager.audioButton.Play();
        Time.timeScale = 1;
        AudioManager.audioBGM.UnPause();
        pauseButton.SetActive(true);
        pausePanel.SetActive(false);
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayerControPanel.SetActive(true);
        }
    }

    public void RestartGame()
    {
        AudioManager.audioButton.Play();
        // Kills every tween before reloading so none keeps updating objects from the old scene.
        DOTween.KillAll(false);
        DOTween.CompleteAll(false);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);   // 重新加载场景可确保所有物体回归初始状态，避免bug
    }

    public void PlayerDead()
    {
        // The score resets to the checkpoint value, loses 10 if it is positive, and becomes the
        // new checkpoint; a checkpoint of 30 leaves both at 20, while 0 stays 0.
        currentScore = mapControl.checkpointScore;

        if (currentScore > 0)
        {
            currentScore -= 10;
            mapControl.checkpointScore = currentScore;
        }
    }

    public void GameEnd()
    {
        // The best score is overwritten only when beaten; a missing key reads as 0.
        if (currentScore > PlayerPrefs.GetFloat("BestScore", 0))
        {
            bestScoreText.text = "最高分: " + currentScore.ToString();
            PlayerPrefs.SetFloat("BestScore", currentScore);
        }

        pauseButton.SetActive(false);
        processTip.SetActive(false);
        // Fades the light to black over two seconds, and only then kills tweens, frees unused
        // assets and reloads the scene.
        DOTween.To(() => globalLight.intensity, x => globalLight.intensity = x, 0, 2).OnComplete(() => {
            DOTween.KillAll(false);
            Resources.UnloadUnusedAssets();   // 释放未使用的资源
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);   // 重新加载场景可确保所有物体回归初始状态，避免bug
        });
    }

    public void QuitGame()
    {
        Application.Quit();
    }

}
