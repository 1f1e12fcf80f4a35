/*
 * Adds 10 to the score when the player touches it, then grows, fades out over 0.1 s and
 * deactivates.
 */
using UnityEngine;
using DG.Tweening;

public class Coin : MonoBehaviour
{
    /// <summary>
    /// Zero-duration tweens snap alpha and scale back to 1 at once, undoing the pickup animation
    /// whenever the coin is enabled again.
    /// </summary>
    private void OnEnable()
    {
        // 透明度初始化
        GetComponent<SpriteRenderer>().DOFade(1, 0f);
        transform.DOScale(1, 0f);
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            coinTrigger();
        }
    }
    public void coinTrigger()
    {
        // 记录当前得分
        UIManager.currentScore += 10;

        // 获得金币后消失
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(2, 0.1f))
            .Join(GetComponent<SpriteRenderer>().DOFade(0, 0.1f))
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
            });

        sequence.Play();
    }
}
