/*
 * Moves the boulder's parent from its start position toward a child named "target" once triggered,
 * and then back again. triggered is set by the target zone script. FixedUpdate moves the parent
 * toward the target until it is within 0.15. On arrival it plays the smash sound, sets the
 * camera's shatterNow flag and sets overriding. overriding then drives the return until the parent
 * is within 0.15 of the start. Touching the boulder knocks the player away and costs
 * boulderDamage, at most once per immunityTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmashingBoulder : MonoBehaviour, IIsFreezable
{
    [Header("Variables, that need to be set before launch")]

    public GameObject target;
    public Vector3 targetPosition;
    public Vector3 startPosition;
    public bool triggered;
    public bool overriding;
    public float boulderSmashMoveSpeed;
    public float boulderBackMoveSpeed;
    public int boulderDamage;

    public float knockbackDuration;
    public Vector2 knockbackVector;
    public float immunityTime;

    private CameraShatter cameraShatter;
    private Coroutine loseHealthCoroutine;
    private GameObject player;
    private CharacterMove movescript;


    [SerializeField] private float timeFreezerRadiusForInspector;

    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }

    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    void Start ()
    {

        player = GameObject.FindWithTag("Player");
        movescript = player.GetComponent<CharacterMove>();
        cameraShatter = GameObject.FindWithTag("MainCamera").GetComponent<CameraShatter>();


        // Both end points are read once at start, so moving the parent or the target later does
        // not change the path.
        startPosition = gameObject.transform.parent.transform.position;

        target = gameObject.transform.parent.Find("target").gameObject;
        targetPosition = target.transform.position;

    }

    void FixedUpdate()
    {
        if (triggered && !overriding)
        {
            // The step is unit direction times speed, scaled by timeStopFloat, so freezing halts
            // the boulder.
            gameObject.transform.parent.transform.position -= ((gameObject.transform.parent.transform.position - targetPosition).normalized) * Time.deltaTime * boulderSmashMoveSpeed * timeStopFloatPrivate;
        }

        // Arrival is tested on every step, not only while triggered.
        if (!overriding && (gameObject.transform.parent.transform.position - targetPosition).magnitude <= 0.15f)
        {
            Singleton<AudioManager>.Instance.smashingBoulder.Play();
            cameraShatter.shatterNow = true;
            triggered = false;
            // overriding blocks new triggers until the boulder is back at the start.
            overriding = true;
        }

        if ((overriding))
        {
            gameObject.transform.parent.transform.position -= ((gameObject.transform.parent.transform.position - startPosition).normalized) * Time.deltaTime * boulderBackMoveSpeed * timeStopFloatPrivate;
        }
        if(overriding)
        {
            if ((gameObject.transform.parent.transform.position - startPosition).magnitude <= 0.15f)
            {
                overriding = false;
            }
        }

    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Knockback is set only when none is running. It pushes along knockbackVector when the
            // player is left of the boulder, and with x mirrored otherwise.
            if (movescript.knockedBackCoroutine == null)
            {
                movescript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                movescript.setKnockBackTime = knockbackDuration;
                if (player.transform.position.x < transform.position.x)
                {
                    movescript.setKnockBackVector = knockbackVector;
                }
                else
                {
                    movescript.setKnockBackVector = new Vector2(-knockbackVector.x, knockbackVector.y);
                }
            }
            // The coroutine limits damage: while it waits out immunityTime, staying in contact
            // deals nothing more.
            if (loseHealthCoroutine == null)
            {
                loseHealthCoroutine = StartCoroutine(LoseHealthCoroutine());
            }
        }
    }

    private IEnumerator LoseHealthCoroutine()
    {
        Singleton<GameManager>.Instance.LoseHealth(boulderDamage);
        yield return new WaitForSeconds(immunityTime);
        loseHealthCoroutine = null;
    }
}
