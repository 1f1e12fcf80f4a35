/*
 * Raises the assigned death event whenever an object tagged Player enters its trigger.
 */
using UnityEngine;

public class SpikeControl : MonoBehaviour
{
    public VoidEventSO deadEvent;
    // 挂载PlayerControl脚本
    public PlayerControl playerControl;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            deadEvent.RaiseEvent();
        }
    }

}
