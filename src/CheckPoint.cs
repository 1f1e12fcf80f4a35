/*
 * When the player touches it, records the map's checkpoint state. On first use it also plays its
 * opening animation, flashes and fades a picture, and activates its melody list. It advances the
 * background set too, unless it is the final checkpoint.
 */
using UnityEngine;
using DG.Tweening;

public class CheckPoint : MonoBehaviour
{
    public MapControl mapControl;
    public Transform melodyListTransform;
    public BackGroundManager backGroundManager;
    public GameObject vicePic;

    public bool isClose;
    public bool isFinal;

    public GameObject MelodyList;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Runs before the isClose test, so touching a closed checkpoint still moves the
            // respawn point here.
            mapControl.SetCheckPoint(melodyListTransform);

            // 还没使用过的检查点才可以触发动画
            if (isClose == false)
            {
                // 播放开启动画
                GetComponent<Animator>().Play("Open");

                // 禁用检查点的碰撞体
                GetComponent<BoxCollider2D>().enabled = false;

                // 播放图片动画
                vicePic.SetActive(true);

                // Scaling to 1.2 and fading to transparent run together over 0.5 s, then the
                // picture is hidden. The collider is already off at this point, so these effects
                // play only once.
                Sequence sequence = DOTween.Sequence();
                sequence.Append(vicePic.transform.DOScale(1.2f, 0.5f))
                    .Join(vicePic.GetComponent<SpriteRenderer>().DOFade(0, 0.5f))
                    .OnComplete(() =>
                    {
                        vicePic.SetActive(false); // 动画结束后只执行一次
                    });

                sequence.Play();

                // 触发检查点使用后
                if (isFinal == false)
                {
                    backGroundManager.ReplaceBackground();
                }

                if (MelodyList != null)
                {
                    MelodyList.SetActive(true);
                }
            }
        }
    }
}
