/*
 * A flying enemy that waits at its spawn point, chases the player once they are within aggroRange
 * and in line of sight, and dives at the spot where the player stood. It flies home when it strays
 * past maxDistanceToSpawn, loses sight, or touches level geometry. Update runs a four-state
 * machine each frame. The state changes in the helper methods and in the coroutines, and the
 * coroutine handle fields act as running flags that block restarts. Touching the player knocks
 * them back through CharacterMove and deals damage through GameManager, and timeStopFloat scales
 * the movement and animation speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingEnemyBehaviour : MonoBehaviour, IIsFreezable
{
    /// <summary>
    /// Each handle doubles as a running flag: null means the routine may start, and routines clear
    /// their own handle when they finish.
    /// </summary>
    private Coroutine attackCoroutine;
    private Coroutine overrideCoroutine;
    private Coroutine loseHealthOnTouchCoroutine;
    public Coroutine stunCoroutine;

    /// <summary>
    /// Multiplier on movement and animator speed, where 1 is normal. For example, 0.5 halves every
    /// move step, and TurnAround only flips the facing when this is exactly 1.
    /// </summary>
    private float timeStopFloatPrivate = 1;
    public float timeStopFloat
    {
        get { return timeStopFloatPrivate; }
        set { timeStopFloatPrivate = value; }
    }

    [Header("Variables need to be set before Launch")]

    [SerializeField] private float timeFreezerRadiusForInspector;
    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    [SerializeField] private Animator ownAnimator;
    public int onTouchDamage;
    public float aggroRange;
    public float attackRange;
    public float moveSpeed;
    public float flightHeight;
    public float coolDownTime;
    private float originalMovespeed;
    public float attackMoveSpeed;
    public float maxDistanceToSpawn;
    public bool facingRight;
    public float stunImmunityTime;
    public Vector2 playerKnockbackVector;
    public float playerKnockbackDuration;
    public AudioSource attackSound;
    GameObject player;
    CharacterMove movescript;

    Transform playerTransform;

    [SerializeField] LayerMask raycastMask;

    [Header("Stuff, that has to be public, don't change those")]

    public bool attackAvailable;
    public float enemyStartingYPosition;
    public Vector3 delayedPlayerPos;
    [SerializeField] EnemyState currentEnemyState;
    private Rigidbody2D ownRigidbody;

    private bool playerInSight;
    public bool aggro;
    public float distanceToPlayer;

    private float ownKnockbackTime;

    public BoxCollider2D triggerCollider;
    public float startingXScale;

    public float currentDistanceToSpawn;
    public Vector2 enemySpawnPoint;

    public bool startFacingRight;

    private enum EnemyState {attacking, tracking, idle, overriding}

    void Start()
    {
        Setup();
    }

    /// <summary>
    /// Caches the player lookups and records the spawn point and starting facing that the
    /// return-to-spawn logic restores. The scene must contain an object tagged Player that has a
    /// CharacterMove.
    /// </summary>
    void Setup()
    {
        ownRigidbody = GetComponent<Rigidbody2D>();

        originalMovespeed = moveSpeed;
        player = GameObject.FindGameObjectWithTag("Player");
        playerTransform = player.GetComponent<Transform>();
        movescript = player.GetComponent<CharacterMove>();
        currentEnemyState = EnemyState.idle;

        startingXScale = transform.localScale.x;

        enemySpawnPoint = transform.position;

        enemyStartingYPosition = transform.position.y;

        startFacingRight = facingRight;
    }

    // Update is called once per frame
    void Update()
    {
        // Tying animator speed to timeStopFloat keeps the animations in step with the scaled
        // movement.
        ownAnimator.speed = timeStopFloatPrivate;
        switch (currentEnemyState)
        {
            case EnemyState.idle:
                Idling();
                break;
            case EnemyState.tracking:
                TrackPlayer(); 
                TurnAround();
                break;
            case EnemyState.attacking:
                // The handle check stops Update from starting a second dive on each frame that the
                // state stays attacking.
                if (attackCoroutine == null)
                {
                    attackCoroutine = StartCoroutine(AttackRoutine());
                }
                
                break;
            case EnemyState.overriding:
                TurnToSpawn();
                break;
        }
        IgnorePlayerHitbox();

        // These distances are refreshed after the state step, so the state methods above read the
        // previous frame's values, and on the first frame they are still zero.
        currentDistanceToSpawn = Vector2.Distance(transform.position, enemySpawnPoint);
        distanceToPlayer = Vector2.Distance(playerTransform.position, transform.position);

        // PlayerInSight only updates inside aggroRange and keeps its old value farther away, so
        // the aggro test also checks the distance directly.
        PlayerInSight();
        if (distanceToPlayer < aggroRange && playerInSight && currentEnemyState != EnemyState.overriding)
        {
            aggro = true;
        }
        else { aggro = false; }
        ownAnimator.SetBool("Aggro", aggro);
    }

    /// <summary>
    /// While the player dashes, the two BoxCollider2Ds ignore each other so the dash passes
    /// through, and every other frame restores the collision.
    /// </summary>
    void IgnorePlayerHitbox()
    {

        if (movescript.currentPlayerstate == CharacterMove.Playerstate.dashing)
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), this.gameObject.GetComponent<BoxCollider2D>(), true);
        }
        else
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), this.gameObject.GetComponent<BoxCollider2D>(), false);
        }
    }

    /// <summary>
    /// Leaving maxDistanceToSpawn or losing sight sends the enemy home. Otherwise it approaches and
    /// switches to attacking once within attackRange.
    /// </summary>
    private void TrackPlayer()
    {
        if (currentDistanceToSpawn <= maxDistanceToSpawn && playerInSight)
        {
            if (distanceToPlayer >= aggroRange)
            {
                currentEnemyState = EnemyState.idle;
            }

            // Movement also continues while an attack or its cooldown still holds the handle,
            // which keeps the enemy near the player between dives.
            if(distanceToPlayer >= attackRange || attackCoroutine != null)
            {
                // Aims for a point on the line from the player to the enemy, 0.75 × attackRange
                // from the player. For example, with attackRange 4 it hovers 3 units away, inside
                // range, on its current side.
                Vector3 targetPos = playerTransform.position + (transform.position - playerTransform.position).normalized * attackRange * .75f;

                transform.position = Vector3.MoveTowards(transform.position, targetPos, moveSpeed * Time.deltaTime * timeStopFloatPrivate);
            }              
            // A new dive waits until the previous AttackRoutine clears its handle after
            // coolDownTime.
            if(distanceToPlayer <= attackRange && attackCoroutine == null)
            {
                currentEnemyState = EnemyState.attacking;
            }
        }
        else
        {
            currentEnemyState = EnemyState.overriding;
            if (overrideCoroutine == null)
            {
                overrideCoroutine = StartCoroutine(MoveToSpawnOverride());
                overrideCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Mirrors the sprite by negating the x scale when the player crosses to the other side, and
    /// facingRight stops the flip from repeating every frame.
    /// </summary>
    private void TurnAround()
    {
        if(timeStopFloatPrivate == 1)
        {
            if (playerTransform.position.x > transform.position.x && !facingRight)
            {
                transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
                facingRight = true;
            }

            if (playerTransform.position.x < transform.position.x && facingRight)
            {
                transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
                facingRight = false;
            }
        }
        
    }

    private void TurnToSpawn()
    {
        if (enemySpawnPoint.x > transform.position.x && !facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = true;
        }

        if (enemySpawnPoint.x < transform.position.x && facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = false;
        }
        // Once the enemy is exactly at the spawn's x, the starting facing is restored.
        if (enemySpawnPoint.x == transform.position.x && facingRight != startFacingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = startFacingRight;
        }

    }


    void Idling()
    {
        // Tracking can only start within 0.1 units of spawn, and anywhere else the enemy first
        // flies home.
        if((new Vector2(transform.position.x, transform.position.y) - enemySpawnPoint).magnitude < 0.1f)
        {
            if (distanceToPlayer <= aggroRange && playerInSight)
            {
                currentEnemyState = EnemyState.tracking;
            }
        }
        else
        {
            currentEnemyState = EnemyState.overriding;
            if (overrideCoroutine == null)
            {
                overrideCoroutine = StartCoroutine(MoveToSpawnOverride());
                overrideCoroutine = null;
            }
        }
    }

    /// <summary>
    /// The dive runs as a 0.2 s wind-up, a dash to where the player was at that moment, a 0.2 s
    /// pause, a climb by flightHeight, and the cooldown. The WaitForSeconds pauses are not scaled
    /// by timeStopFloat.
    /// </summary>
    IEnumerator AttackRoutine()
    {
        
        ownAnimator.SetBool("Attack", true);
        attackSound.Play();

        yield return new WaitForSeconds(0.2f);
        // The target is fixed here, so a player who moves after the wind-up is not followed.
        delayedPlayerPos = new Vector2(playerTransform.position.x, playerTransform.position.y);
        
        while((transform.position - delayedPlayerPos).magnitude >= 0.15f)
        {
            // Dive speed is moveSpeed × attackMoveSpeed. For example, with 2 and 3 the enemy
            // covers 6 units per second at normal time.
            transform.position = Vector2.MoveTowards(transform.position, delayedPlayerPos, moveSpeed * Time.deltaTime * attackMoveSpeed * timeStopFloatPrivate);
            yield return null;
        }

        
        ownAnimator.SetBool("Attack", false);

        yield return new WaitForSeconds(0.2f);

        Vector3 resetPos = new Vector3(transform.position.x, transform.position.y + flightHeight, transform.position.z);

        // The climb starts from where the dive ended and stops once within 0.2 units below its
        // target. For example, with flightHeight 3 it rises about 2.8.
        while (resetPos.y >= transform.position.y + 0.2f)
        {
            transform.position = Vector2.MoveTowards(transform.position, resetPos, moveSpeed * Time.deltaTime * timeStopFloatPrivate);
            yield return null;
        }

        currentEnemyState = EnemyState.tracking;

        yield return new WaitForSeconds(coolDownTime);
        attackCoroutine = null;
    }

    IEnumerator MoveToSpawnOverride()
    {
        // Clearing the handles lets new attacks and touch damage start after the return, including
        // after StopAllCoroutines has ended those routines without clearing them.
        attackCoroutine = null;
        loseHealthOnTouchCoroutine = null;
        overrideCoroutine = null;

        // Flies home at 1.5 × moveSpeed until within 0.05 units, which also satisfies the 0.1 test
        // in Idling.
        while ((new Vector2(transform.position.x, transform.position.y) - enemySpawnPoint).magnitude > 0.05f)
        {
            transform.position = Vector2.MoveTowards(transform.position, enemySpawnPoint, moveSpeed * 1.5f * Time.deltaTime * timeStopFloatPrivate);
            yield return null;
        }

        currentEnemyState = EnemyState.idle;
    }


    void OnTriggerEnter2D(Collider2D collision)
    {       
        // Touching level geometry aborts any dive or cooldown and resets the attack animation
        // before sending the enemy home.
        if(collision.tag == "Wall" || collision.tag == "Ground" || collision.tag == "Environment")
        {
            StopAllCoroutines();
            ownAnimator.SetBool("Attack", false);
            currentEnemyState = EnemyState.overriding;
            if (overrideCoroutine == null)
            {
                overrideCoroutine = StartCoroutine(MoveToSpawnOverride());
                overrideCoroutine = null;
            }
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            if(movescript.currentPlayerstate != CharacterMove.Playerstate.dashing)
            {
                // Knockback only starts when none is already running on the player, so continuous
                // contact does not restart it.
                if(movescript.knockedBackCoroutine == null)
                {
                    movescript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                    movescript.setKnockBackTime = playerKnockbackDuration;
                    // If the player is left of the enemy, the vector is used as set; otherwise its
                    // x is negated, so the player is pushed the other way.
                    if (player.transform.position.x < transform.position.x)
                    {
                        movescript.setKnockBackVector = playerKnockbackVector;
                    }
                    else
                    {
                        movescript.setKnockBackVector = new Vector2(-playerKnockbackVector.x, playerKnockbackVector.y);
                    }
                }
                // While contact lasts, damage repeats at most once per 0.5 s.
                if(loseHealthOnTouchCoroutine == null)
                {
                    loseHealthOnTouchCoroutine = StartCoroutine(LoseHealthOnTouchCoroutine());
                }
            }
            
        }
    }

    IEnumerator LoseHealthOnTouchCoroutine()
    {
        GameManager.Instance.LoseHealth(onTouchDamage);
        yield return new WaitForSeconds(0.5f);
        loseHealthOnTouchCoroutine = null;
    }

    /// <summary>
    /// The linecast returns the first collider on raycastMask between the enemy and the player.
    /// Sight counts only if that collider is tagged Player, so walls in the mask block it.
    /// </summary>
    private void PlayerInSight()
    {
        if(distanceToPlayer <= aggroRange)
        {
            RaycastHit2D target = Physics2D.Linecast(transform.position, playerTransform.position, raycastMask);
            if (target.collider != null && target.collider.tag == "Player")
            {
                playerInSight = true;
            }
            else
            {
                playerInSight = false;
            }
        }
        
    }
}
