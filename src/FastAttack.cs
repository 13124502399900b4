/*
 * The fast-attack hitbox. While the player stays in its trigger, it puts the player into knockback
 * pushed away from this object, but only if no knockback is already running. It also deals
 * fastAttackDamage at most once per 0.5 s, and unlike the enemy body it does not skip dashing
 * players.
 */
using UnityEngine;
using System.Collections;

public class FastAttack : MonoBehaviour
{
    [Header("Variables need to be set before Launch")]
    [SerializeField] private float playerKnockbackDuration;
    [SerializeField] private Vector2 playerKnockbackVector;
    [SerializeField] private int fastAttackDamage;

    private CharacterMove movescript;
    private GameObject player;
    private Coroutine loseHealthOnTouchCoroutine;

    private void Start()
    {
        movescript = FindObjectOfType<CharacterMove>();
        player = movescript.gameObject;
    }

    public void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (movescript.knockedBackCoroutine == null)
            {
                movescript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                movescript.setKnockBackTime = playerKnockbackDuration;
                // A player left of the hitbox gets the vector as-is; otherwise its x is negated,
                // e.g. (5, 3) becomes (−5, 3).
                if (player.transform.position.x < this.transform.position.x)
                {
                    movescript.setKnockBackVector = playerKnockbackVector;
                }
                else
                {
                    movescript.setKnockBackVector = new Vector2(-playerKnockbackVector.x, playerKnockbackVector.y);
                }
            }

            if (loseHealthOnTouchCoroutine == null)
            {
                loseHealthOnTouchCoroutine = StartCoroutine(LoseHealthOnTouchCoroutine());
            }
        }
    }

    /// <summary>
    /// The 0.5 s wait is in scaled game time. Clearing the field afterward allows the next hit.
    /// </summary>
    public IEnumerator LoseHealthOnTouchCoroutine()
    {
        Singleton<GameManager>.Instance.LoseHealth(fastAttackDamage);
        yield return new WaitForSeconds(0.5f);
        loseHealthOnTouchCoroutine = null;
    }

}
