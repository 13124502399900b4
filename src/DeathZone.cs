/*
 * Kills the player on entry by taking away health equal to their whole current health.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            Singleton<GameManager>.Instance.LoseHealth(Singleton<GameManager>.Instance.currentHealth);
        }

    }
}
