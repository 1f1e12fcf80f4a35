/*
 * Makes this object's Text blink forever: its alpha fades to zero over fadeDuration and back,
 * linearly and without end, if Awake found a Text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour
{
    public float fadeDuration = 1f; // 闪烁一次的持续时间
    private Text loadingText;

    void Awake()
    {
        loadingText = GetComponent<Text>();
    }

    void Start()
    {
        if (loadingText != null)
        {
            StartFlickering();
        }
    }

    public void StartFlickering()
    {
        loadingText.DOFade(0, fadeDuration)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.Linear);
    }
}
