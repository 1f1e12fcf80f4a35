/*
 * Grants a jump while the player is inside the mark and records this mark's transform for
 * PlayerControl. Leaving revokes the jump but keeps the transform.
 */
using UnityEngine;

public class JumpMark : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerControl.canJump = true;
            PlayerControl.jumpMarkTransform = transform;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerControl.canJump = false;
        }
    }
}
