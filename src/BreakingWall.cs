/*
 * Hides the wall after the player touches it and brings it back later. This is the same cycle as
 * the breaking platform, with two differences: there is no grounded check, and a second
 * BoxCollider2D on a child named "collider" is switched as well. Only one cycle runs at a time,
 * tracked in vanishRoutine, so contacts during a cycle are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakingWall : MonoBehaviour, IIsFreezable
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float timeFreezerRadiusForInspector;
    [SerializeField] private float rechargeTime;
    [SerializeField] private float vanishTime;

    [Header("Stuff, that has to be public, don't change those")]

    private CharacterMove moveScript;
    private Coroutine vanishRoutine;

    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }
    
    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    void Start()
    {
        moveScript = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMove>();
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Any player contact counts, including from the side or in the air.
        if (collision.collider.gameObject.tag == "Player" && vanishRoutine == null)
        {            
            vanishRoutine = StartCoroutine(PlatformVanishCoroutine(vanishTime, rechargeTime));

        }
    }

    private IEnumerator PlatformVanishCoroutine(float vanish, float recharge)
    {
        while (vanish > 0)
        {
            // Frame time is scaled by timeStopFloat, so at 0 the countdown stops.
            vanish -= Time.deltaTime * timeStopFloatPrivate;
            yield return null;
        }
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;
        // Transform.Find returns null when no child is called "collider", so the object needs a
        // child with that name holding a BoxCollider2D.
        gameObject.transform.Find("collider").GetComponent<BoxCollider2D>().enabled = false;
        Singleton<AudioManager>.Instance.breakingPlatform.Play();
        yield return new WaitForSeconds(recharge);
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
        gameObject.GetComponent<SpriteRenderer>().enabled = true;
        gameObject.transform.Find("collider").GetComponent<BoxCollider2D>().enabled = true;
        // The handle is reset last, so contacts during the recharge do not restart the cycle.
        vanishRoutine = null;
    }
}
