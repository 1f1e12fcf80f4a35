/*
 * Spawns the hit effect prefab, unrotated, at this object's position each time the assigned hit
 * event is raised while this component is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    public VoidEventSO hitEvent;
    public GameObject hitEffectPrefab;

    private void OnEnable()
    {
        hitEvent.OnEventRaised += HitBegin;
    }

    private void OnDisable()
    {
        hitEvent.OnEventRaised -= HitBegin;
    }

    public void HitBegin()
    {
        Instantiate(hitEffectPrefab, transform.position, Quaternion.identity);
    }
}
