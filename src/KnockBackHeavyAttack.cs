/*
 * A trigger that knocks the player back along playerKnockbackVector, with its x multiplied by
 * directionRight, each time the player enters it. It also deals integer damage at most once every
 * 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnockBackHeavyAttack : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]

    [SerializeField] private Vector2 playerKnockbackVector;
    [SerializeField] private float playerKnockbackTime;
    [SerializeField] private float onTouchDamageForPlayer;
    Coroutine loseHealthOnTouchCoroutine;

    [Header("Stuff, that has to be public, don't change those")]

    CharacterMove playerMovementScript;
    /// <summary>
    /// Multiplies the knockback's x, so its sign picks the push direction.
    /// </summary>
    public float directionRight;


    void Awake()
    {
        playerMovementScript = GameObject.FindWithTag("Player").GetComponent<CharacterMove>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "Player")
        {
            // Knockback is applied on every entry, even during a dash.
            playerMovementScript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
            playerMovementScript.setKnockBackVector = new Vector2(playerKnockbackVector.x * directionRight, playerKnockbackVector.y);
            playerMovementScript.setKnockBackTime = playerKnockbackTime;
            if(loseHealthOnTouchCoroutine == null)
            {
                loseHealthOnTouchCoroutine = StartCoroutine(LoseHealthOnTouchCoroutine());
            }
            
        }
    }

    public IEnumerator LoseHealthOnTouchCoroutine()
    {
        // The cast truncates the damage, so 1.9 deals 1.
        GameManager.Instance.LoseHealth((int)onTouchDamageForPlayer);
        yield return new WaitForSeconds(0.5f);
        loseHealthOnTouchCoroutine = null;
    }
}
