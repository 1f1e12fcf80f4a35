/*
 * Marks the end of a flight for PlayerControl: entering sets isFlyEnd and leaving sets isFlyOver.
 * FlyStart clears both flags when a new flight begins.
 */
using UnityEngine;
using DG.Tweening;

public class FlyEnd : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Fly结束事件
            PlayerControl.isFlyEnd = true;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // 滑过FlyEnd的结束 Fly的动作完全结束
            // 当前Y值再滑到FlyEnd坐标是没用的，因为在飞行过程中
            // 已经被过滤，后面不再执行DOMoveY，会复位
            PlayerControl.isFlyOver = true;
        }
    }
}
