/*
 * Works like the one-hit target but takes three attack hits. The first two push it along x by
 * hitDistant, and the third disables the collider and plays the fade-out exit. OnEnable refills
 * the count and restores position, opacity and collider, so every re-enable needs three fresh
 * hits.
 */
using UnityEngine;
using DG.Tweening;

public class ThreeShot : MonoBehaviour
{
    public VoidEventSO deadEvent;
    public VoidEventSO hitEvent;
    public float hitDistant;
    private int hitCount;
    private Vector3 orignPosition;


    private void Awake()
    {
        // 记录攻击任务的坐标位置
        orignPosition = transform.localPosition;

    }

    private void OnEnable()
    {
        // 恢复原始位置
        transform.DOKill(false);

        // Reset before the position restore, so a target disabled mid-count starts over at three.
        hitCount = 3;
        transform.localPosition = orignPosition;
        // 透明度初始化
        GetComponent<SpriteRenderer>().DOFade(1, 0f);
        GetComponent<CapsuleCollider2D>().enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PlayerAttack"))
        {
            getHit();
            // 攻击命中音效后消失
            hitEvent.RaiseEvent();

        }
        if (collision.CompareTag("Player"))
        {
            deadEvent.RaiseEvent();
        }
    }


    public void getHit()
    {
        hitCount -= 1;
        // Worked example with hitDistant 0.3: hits one and two move it 0.3 each, 0.6 in total, and
        // hit three starts the exit. The collider stays on until then, so every attack contact
        // counts.
        if (hitCount == 0)
        {
            GetComponent<CapsuleCollider2D>().enabled = false;

            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOLocalMove(new Vector2(0.72f, 0.08f), 0.15f).SetRelative().SetEase(Ease.OutQuad))
                .Join(GetComponent<SpriteRenderer>().DOFade(0, 0.15f))
                .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });

            sequence.Play();
        }
        else
        {
            // The push is relative to the current local x, so successive pushes add up.
            transform.DOLocalMoveX(hitDistant, 0.1f).SetRelative().SetEase(Ease.OutQuad);
        }
    }
}
