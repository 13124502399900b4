/*
 * Hurts the player and knocks them back while they stay in the trigger. Knockback is handed to
 * CharacterMove by setting its state, duration and vector, but only when no knockback coroutine is
 * running there. Damage goes through GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpikeScript : MonoBehaviour
{
    [Header("Variables need to be set before Launch")]
    public int spikeDamage;
    public float knockbackDuration;
    public Vector2 knockbackVector;
    public float immunityTime;

    private Coroutine loseHealthCoroutine;
    private GameObject player;
    private CharacterMove movescript;

    void Start()
    {
        player = GameObject.FindWithTag("Player");
        movescript = player.GetComponent<CharacterMove>();

    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (movescript.knockedBackCoroutine == null)
            {
                movescript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                movescript.setKnockBackTime = knockbackDuration;
                // The push points away from the spike. knockbackVector is used as given when the
                // player is on the left, and with x negated when the player is on the right or
                // level.
                if (player.transform.position.x < transform.position.x)
                {
                    movescript.setKnockBackVector = knockbackVector;
                }
                else
                {
                    movescript.setKnockBackVector = new Vector2(-knockbackVector.x, knockbackVector.y);
                }
            }
            // One hit per immunityTime. The coroutine deals spikeDamage at once and clears its
            // handle after the wait, so a later stay callback can hit again.
            if (loseHealthCoroutine == null)
            {
                loseHealthCoroutine = StartCoroutine(LoseHealthCoroutine());
            }
        }
    }

    private IEnumerator LoseHealthCoroutine()
    {
        Singleton<GameManager>.Instance.LoseHealth(spikeDamage);
        yield return new WaitForSeconds(immunityTime);
        loseHealthCoroutine = null;
    }
}
