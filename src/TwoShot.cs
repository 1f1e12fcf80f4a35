/*
 * An enemy that takes two attack hits. The first knocks it back along local x by hitDistant. The
 * second disables its collider, slides it away while fading it out, and deactivates it. OnEnable
 * restores the position, alpha, collider and hit count, so the object can be reactivated and
 * reused. Touching an object tagged Player raises deadEvent.
 */
using DG.Tweening;
using UnityEngine;

public class TwoShot : MonoBehaviour
{
    public VoidEventSO deadEvent;
    public VoidEventSO hitEvent;

    public float hitDistant;
    private int hitCount;
    private Vector3 orignPosition;

    private void Awake()
    {
        // Captured in Awake, which runs before the first OnEnable, so every re-enable returns to
        // this spot.
        orignPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        // Kills any fade or knock-back still running from before the object was disabled.
        transform.DOKill();
        hitCount = 2;
        transform.localPosition = orignPosition;
        // A zero-length fade sets the alpha to 1 immediately.
        GetComponent<SpriteRenderer>().DOFade(1, 0);
        GetComponent<CapsuleCollider2D>().enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PlayerAttack"))
        {
            getHit();
            hitEvent.RaiseEvent();
        }

        if (collision.CompareTag("Player"))
        {
            deadEvent.RaiseEvent();
        }   
    }

    public void getHit()
    {
        hitCount--;

        // hitCount starts at 2: the first hit leaves 1 and knocks the enemy back, the second
        // reaches 0 and removes it.
        if (hitCount == 0)
        {
            GetComponent<CapsuleCollider2D>().enabled = false;
            Sequence sequence = DOTween.Sequence();
            // A relative local move of (0.72, 0.08), joined with a fade over the same 0.15 s; once
            // both finish, the object is deactivated, ready for OnEnable to reset it.
            sequence.Append(
                transform.DOLocalMove(
                    new Vector2(0.72f,0.08f),
                    0.15f
                ).SetRelative(true).SetEase(Ease.OutQuad)
            ).Join(
                GetComponent<SpriteRenderer>().DOFade(0, 0.15f)
            ).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });

            sequence.Play();
        }
        else
        {
            transform.DOLocalMoveX(
                hitDistant,
                0.1f
            ).SetRelative(true).SetEase(Ease.OutQuad);
        }
    }


}
