using UnityEngine;

/// <summary>
/// Destroys a one-shot effect once its animation is 90% through, before it can loop.
/// </summary>
public class HitEffectPrefab : MonoBehaviour
{
    Animator _animator;

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Assumes the effect's clip is on layer 0; normalizedTime keeps growing past 1 on looping
        // clips, so 0.9 is still reached.
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
        {
            _animator.speed = 0f;
            Destroy(gameObject);//动画播放完成后销毁物体
        }
    }
}
