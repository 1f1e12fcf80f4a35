/*
 * Holds its object at x = -3 until the music reaches triggerTime. It then slides right at speed
 * units per second until x passes 3.84. With speed 2, that trip takes about 3.4 seconds.
 */
using UnityEngine;

public class CaiDan : MonoBehaviour
{
    public float triggerTime;
    public float speed;

    void Update()
    {
        // 当音乐时间小于触发时间时，固定在X轴-3的位置
        if (AudioManager.audioBGM.time < triggerTime)
        {
            // This runs before the stop test, so rewinding the music behind triggerTime snaps the
            // object back even after it has finished moving.
            transform.position = new Vector3(-3f, transform.position.y, transform.position.z);
        }

        // 当达到或超过触发时间时，解开X轴锁定，开始移动
        if (transform.position.x > 3.84f)
        {
            return;
        }

        if (AudioManager.audioBGM.time >= triggerTime)
        {
            transform.position = transform.position + new Vector3(this.speed * Time.deltaTime, 0f, 0f);
        }
    }
}
