/*
 * Starts a flight when the player enters. It publishes itself and its paired end sign to
 * PlayerControl and allows flying while the player stays inside. It also stores the start-to-end
 * offset in MapControl for the height tween. Its opacity is restored on enable and on each death
 * event.
 */
using UnityEngine;
using DG.Tweening;


public class FlyStart : MonoBehaviour
{
    public VoidEventSO deadEvent;
    //挂载这个fly标志的下一个fly标志
    public Transform flyEndTransform;

    private void OnEnable()
    {
        // 透明度初始化
        GetComponent<SpriteRenderer>().DOFade(1, 0f);

        // Subscribed only while enabled and removed again in OnDisable, so an inactive sign keeps
        // no handler.
        deadEvent.OnEventRaised += ResetFlyStartState;
    }

    private void OnDisable()
    {
        deadEvent.OnEventRaised -= ResetFlyStartState;
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // 修改可跳跃的Fly指示牌标识
            PlayerControl.flyStartTransform = transform;

            // 记录下一个Fly指示牌位置
            PlayerControl.flyEndTransform = flyEndTransform;

            // 开启飞行
            PlayerControl.canFly = true;
            // 过滤结束滑过的情况 
            PlayerControl.isFlyOver = false;
            PlayerControl.isFlyEnd = false;

            // Worked example: a start at (2, 1) and an end at (6.8, 3) give flyX 4.8 and flyY 2.
            // MapControl.MoveHeight then shifts the map down by 2.
            MapControl.flyX = flyEndTransform.position.x - transform.position.x;
            MapControl.flyY = flyEndTransform.position.y - transform.position.y;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // 修改可跳跃的Fly指示牌标识
            PlayerControl.canFly = false;
        }
    }

    public void ResetFlyStartState()
    {
        // 透明度初始化
        GetComponent<SpriteRenderer>().DOFade(1, 0f);
    }
}
