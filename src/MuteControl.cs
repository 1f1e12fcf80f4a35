/*
 * Silences the attack and jump sounds on every physics step the player spends inside the trigger,
 * and restores them to full volume when the player leaves.
 */
using UnityEngine;

public class MuteControl : MonoBehaviour
{
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // 静音
            AudioManager.muteFXAudio();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            AudioManager.unlockFXAudio();
        }
    }
}
