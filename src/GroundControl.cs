/*
 * Tracks ground contact for objects tagged PlayerGround: entering grants both grounded state and
 * jump permission, and leaving clears only isGround.
 */
using UnityEngine;

public class GroundControl : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PlayerGround"))
        {
            // 可复写
            PlayerControl.isGround = true;
            PlayerControl.canJump = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // canJump is not cleared here, so permission granted on landing survives walking off the
        // ground.
        if (collision.CompareTag("PlayerGround"))
        {
            // 可复写
            PlayerControl.isGround = false;
        }
    }
}
