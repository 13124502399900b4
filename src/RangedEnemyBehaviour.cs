/*
 * A turret-style enemy that turns toward the player while a separate trigger reports them in
 * sight, and fires a projectile once it is roughly aimed. Update computes an aim ratio and then
 * runs an idle/tracking state machine. AttackRoutine spawns the shot, briefly freezes aiming, and
 * returns the state to idle after attackInterval. Contact with a player who is not dashing knocks
 * them back and deals damage at most every 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RangedEnemyBehaviour : MonoBehaviour, IIsFreezable
{
    private Coroutine attackCoroutine;
    private Coroutine loseHealthOnTouchCoroutine;

    private float timeStopFloatPrivate = 1;
    public float timeStopFloat
    {
        get { return timeStopFloatPrivate; }
        set { timeStopFloatPrivate = value; }
    }

    [Header("Variables need to be set before Launch")]

    [SerializeField] private float timeFreezerRadiusForInspector;
    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    /// <summary>
    /// Total seconds between shots, including the 0.5 s aim freeze after each one.
    /// </summary>
    [SerializeField] private float attackInterval;
    [SerializeField] private float followSpeed;
    [SerializeField] private Vector2 playerKnockbackVector;
    [SerializeField] private float playerKnockbackTime;
    [SerializeField] private float onTouchDamageForPlayer;

    GameObject player;
    public GameObject projectile;
    Transform playerPosition;
    CharacterMove playerMovementScript;
    [SerializeField] Animator ownAnimator;


    [Header("Currently active enemy variables")]

    public bool isStunned;
    public float enemyStartingYPosition;
    EnemyState currentEnemyState;
    public GameObject shotProjectile;
    /// <summary>
    /// Set by RangedEnemyPlayerTracker from its trigger events.
    /// </summary>
    public bool playerInSight;
    private float angleDivision;
    /// <summary>
    /// False during the 0.5 s after a shot, which holds the aim still.
    /// </summary>
    private bool rotateNow = true;

    public enum EnemyState { tracking, stunned, idle}


    // Start is called before the first frame update
    public void Start()
    {
        Setup();
    }

    public void Setup()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerMovementScript = player.GetComponent<CharacterMove>();
        playerPosition = player.GetComponent<Transform>();
        currentEnemyState = EnemyState.idle;
        enemyStartingYPosition = transform.position.y;
    }

    // Update is called once per frame
    public void Update()
    {
        // Compares the z components of the current and target quaternions. For example, 0.48
        // against 0.5 gives 0.96, which is inside the 0.95–1.05 window in TrackPlayer, so the shot
        // fires.
        angleDivision = Mathf.Abs(transform.rotation.z / Functions.FunctionCollection.lookAt2D(transform, player.transform.position).z);
        switch (currentEnemyState)
        {
            case EnemyState.idle:
                Idling();
                break;
            case EnemyState.tracking:
                TrackPlayer();
                break;
            // While stunned, the enemy neither aims nor fires.
            case EnemyState.stunned:
                break;
        }
        IgnorePlayerHitbox();
    }

    public void IgnorePlayerHitbox()
    {

        if (playerMovementScript.currentPlayerstate == CharacterMove.Playerstate.dashing)
        {

            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), this.gameObject.GetComponent<BoxCollider2D>(), true);



        }
        else
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), this.gameObject.GetComponent<BoxCollider2D>(), false);

        }
    }

    public void TrackPlayer()
    {
        
        if (playerInSight)
        {
            if (rotateNow)
            {
                Quaternion rotation = Functions.FunctionCollection.lookAt2D(transform, player.transform.position);
                // Lerp with t = deltaTime × followSpeed closes a fixed share of the gap each
                // frame. For example, followSpeed 5 at 60 fps covers about 8% of the remaining
                // turn, so the turn slows as it nears the target.
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * followSpeed);
                // The null handle allows only one shot per attackInterval.
                if(angleDivision > 0.95f && angleDivision < 1.05f && attackCoroutine == null)
                {
                    attackCoroutine = StartCoroutine(AttackRoutine());
                }
            }
            
        }
        else
        {
            // Losing sight drops back to idle and turns off the Aggro animation.
            currentEnemyState = EnemyState.idle;
            ownAnimator.SetBool("Aggro", false);
        }
        
    }

    
    public void Idling()
    {
        if (playerInSight)
        {
            currentEnemyState = EnemyState.tracking;
            ownAnimator.SetBool("Aggro", true);
        }
    }

    public IEnumerator AttackRoutine()
    {
        
        rotateNow = false;
        // The projectile is told to ignore this enemy and flies in the direction of the current
        // rotation.
        shotProjectile = Instantiate(projectile, transform.position, Quaternion.identity);
        ProjectileScript thisProjectileScript = shotProjectile.GetComponent<ProjectileScript>();
        thisProjectileScript.ignoreRangedEnemy = gameObject;
        thisProjectileScript.direction = Functions.FunctionCollection.RotationToDirection(transform.rotation);
        yield return new WaitForSeconds(0.5f);
        rotateNow = true;
        // The remaining wait makes the full cycle last attackInterval; for example, with 2 it
        // waits another 1.5 s.
        yield return new WaitForSeconds(attackInterval -0.5f);
        attackCoroutine = null;
        // Idle switches straight back to tracking on the next frame if the player is still in
        // sight.
        currentEnemyState = EnemyState.idle;
    }

    public void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Knockback is reapplied on every frame of contact, with no check for a knockback
            // already running.
            if (playerMovementScript.currentPlayerstate != CharacterMove.Playerstate.dashing)
            {
                playerMovementScript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                float directionRight;
                // The sign pushes the player away from the turret: a positive difference means the
                // player is on the left, so the push goes left.
                if (transform.position.x - player.transform.position.x > 0f)
                {
                    directionRight = -1;
                }
                else
                {
                    directionRight = 1;
                }

                playerMovementScript.setKnockBackVector = new Vector2(playerKnockbackVector.x * directionRight, playerKnockbackVector.y);
                playerMovementScript.setKnockBackTime = playerKnockbackTime;
                if(loseHealthOnTouchCoroutine == null)
                {
                    loseHealthOnTouchCoroutine = StartCoroutine(LoseHealthOnTouchCoroutine());
                }
            }
        }
    }

    public IEnumerator LoseHealthOnTouchCoroutine()
    {
        // The cast truncates the float damage, so 2.7 deals 2.
        GameManager.Instance.LoseHealth((int)onTouchDamageForPlayer);
        yield return new WaitForSeconds(0.5f);
        loseHealthOnTouchCoroutine = null;
    }

}
