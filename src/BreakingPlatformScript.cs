/*
 * Makes the platform disappear for a while once the grounded player lands on it, and then restores
 * it. A landing starts one coroutine, kept in vanishRoutine. The coroutine counts vanishTime down
 * by frame time scaled by timeStopFloat. It then hides the collider and sprite, plays the break
 * sound, waits rechargeTime and shows them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BreakingPlatformScript : MonoBehaviour,IIsFreezable
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float timeFreezerRadiusForInspector;
    [SerializeField] private float rechargeTime;
    [SerializeField] private float vanishTime;

    [Header("Stuff, that has to be public, don't change those")]

    private CharacterMove moveScript;
    private Coroutine vanishRoutine;

    /// <summary>
    /// Set through the public setter. The countdown multiplies frame time by this value, so 1
    /// counts at normal speed and 0 pauses it.
    /// </summary>
    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }
    
    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    void Start()
    {
        moveScript = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMove>();
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Player" && moveScript.grounded && vanishRoutine == null)
        {            
            // Fires only while the player is grounded, and not again until the platform is back.
            vanishRoutine = StartCoroutine(PlatformVanishCoroutine(vanishTime, rechargeTime));

        }
    }

    private IEnumerator PlatformVanishCoroutine(float vanish, float recharge)
    {
        while (vanish > 0)
        {
            // With timeStopFloat at 0.5 and vanishTime at 2, the platform holds for about 4
            // seconds of real time.
            vanish -= Time.deltaTime * timeStopFloatPrivate;
            yield return null;
        }
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;
        Singleton<AudioManager>.Instance.breakingPlatform.Play();
        // The recharge wait uses WaitForSeconds, so timeStopFloat does not slow it.
        yield return new WaitForSeconds(recharge);        
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
        gameObject.GetComponent<SpriteRenderer>().enabled = true;
        // Clearing the handle lets the next landing start a new cycle.
        vanishRoutine = null;
    }
}
