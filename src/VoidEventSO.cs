/*
 * Lets any holder of this asset raise one parameterless event to all subscribers of OnEventRaised;
 * nothing happens when none are subscribed.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "newVoidEvent", menuName = "CreateEvent/Create New VoidEvent")]
public class VoidEventSO : ScriptableObject       // ScriptableObject实际上就是一个存储数据的容器 不依附于场景或物体,也不会执行任何逻辑,任何对象都可以读取同一份数据.
{
    public UnityAction OnEventRaised;

    public void RaiseEvent()
    {
        OnEventRaised?.Invoke();
    }
}
