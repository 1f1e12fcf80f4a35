/*
 * A one-hit target: a player attack knocks it aside, fades it out, deactivates it and raises the
 * hit event. Touching the player body raises the death event instead. Enabling it again restores
 * its position, opacity and collider.
 */
using UnityEngine;
using DG.Tweening;

public class OneShot : MonoBehaviour
{
    public VoidEventSO deadEvent;
    public VoidEventSO hitEvent;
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
        // The kill comes first so a leftover knock-back tween cannot move the target off the
        // restored local position afterward.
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
        // The collider goes off before the 0.15 s tween, so the fading target can neither be hit
        // again nor kill the player.
        GetComponent<CapsuleCollider2D>().enabled = false;

        Sequence sequence = DOTween.Sequence();
        // Moves by (0.72, 0.08) relative to the current local position with an ease-out, joined
        // with the fade so both finish together.
        sequence.Append(transform.DOLocalMove(new Vector2(0.72f, 0.08f), 0.15f).SetRelative().SetEase(Ease.OutQuad))
            .Join(GetComponent<SpriteRenderer>().DOFade(0, 0.15f))
            .OnComplete(() =>
            {
                gameObject.SetActive(false);
            });

        sequence.Play();
    }
}
