/*
 * Scrolls its object left every frame by BackGroundManager.backSpeed times its own moveSpeed, so a
 * zero backSpeed halts every such layer.
 */
using UnityEngine;

public class BackGroundControl : MonoBehaviour
{
    [Header("移动速度")]
    public float moveSpeed;

    void Update()
    {
        transform.position = transform.position - new Vector3(BackGroundManager.backSpeed * moveSpeed * Time.deltaTime, 0, 0);
    }
}
