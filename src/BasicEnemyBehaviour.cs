/*
 * A floating melee enemy run by a state machine that advances each physics step. In idle it waits
 * at its spawn x until the player comes within aggroRange. In tracking it walks sideways toward
 * the player and turns to face them. In attacking it starts one random attack coroutine, and in
 * overriding it walks back to the spawn x. All movement, bobbing and attack timers are multiplied
 * by timeStopFloatPrivate, so 0 halts the enemy and 1 runs it at normal speed. While
 * attackCoroutine is set, the attack owns the vertical position and Float does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasicEnemyBehaviour : MonoBehaviour, IIsFreezable
{

    /// <summary>
    /// Values are cast from Random.Range(0, 2), whose integer form excludes the upper bound, so
    /// only 0 and 1 occur.
    /// </summary>
    private enum Attacks
    {
        fastAttack = 0,
        heavyAttack = 1
    }

    /// <summary>
    /// The stunned case does nothing in FixedUpdate, so the enemy holds its position while in it.
    /// </summary>
    private enum EnemyState
    {
        attacking,
        tracking,
        stunned,
        idle,
        overriding,
    }

    /// <summary>
    /// A null field means the coroutine is not running, and the code uses these null checks as
    /// guards against starting a second copy.
    /// </summary>
    private Coroutine attackCoroutine;
    private Coroutine overrideCoroutine;
    private Coroutine loseHealthOnTouchCoroutine;
    private Coroutine stunCoroutine;
    private Coroutine adjustHeightCoroutine;


    [Header("Variables need to be set before Launch")]

    [SerializeField] private float timeFreezerRadiusForInspector;
    [SerializeField] private float floatHeight;
    /// <summary>
    /// Length in seconds of one bobbing half-cycle: counter counts down from it, and upDown flips
    /// each time it runs out.
    /// </summary>
    [SerializeField] private float floatTimeIntervall;
    [SerializeField] private float ownKnockbackTime;

    [SerializeField] private Animator ownAnimator;

    /// <summary>
    /// Cast to int when passed to LoseHealth, so any fractional part is dropped.
    /// </summary>
    public float onTouchDamageForPlayer;
    /// <summary>
    /// Applied as-is when the player is left of the enemy; when the player is to the right, its x
    /// is negated.
    /// </summary>
    public Vector2 playerKnockbackVector;

    public float aggroRange;
    public float attackRange;
    public float moveSpeed;

    public GameObject heavyAttack;

    /// <summary>
    /// Leash radius around enemySpawnPoint. Beyond it, TrackPlayer switches to overriding and walks
    /// home.
    /// </summary>
    public float maxDistanceToSpawn;

    /// <summary>
    /// Must match the sign of localScale.x. Every flip negates the scale and updates this flag in
    /// the same step.
    /// </summary>
    public bool facingRight;

    public float stunImmunityTime;

    public float playerKnockbackDuration;

    public AudioSource attackAudio;
    public AudioClip heavyClip;
    public AudioClip fastClip;

    private GameObject player;
    private CharacterMove movescript;
    private Transform playerPosition;

    public FastAttack fastAttack;
    private GameObject shockWave;
    /// <summary>
    /// Width of the heavy-attack sprite in world units, at 200 pixels per unit (a 400 px sprite
    /// gives 2). It sets how far ahead the second shockwave spawns.
    /// </summary>
    private float heavyAttackXSize;
    public KnockBackHeavyAttack knockBackHeavyAttack;

    public float timeStopFloat { get => timeStopFloatPrivate; set => timeStopFloatPrivate = value; }

    // Variables that have to be public but aren't interesting for inspector
    [Header("Stuff, that has to be public, don't change those")]
    public float startingXScale;
    public float currentDistanceToSpawn;
    public Vector2 enemySpawnPoint;
    public bool startFacingRight;
    /// <summary>
    /// Set by AttackRoutine: 1 for the fast attack and 2 for the heavy one.
    /// </summary>
    public float coolDownTime;
    public float enemyStartingYPosition;
    public bool trackingEnabled;
    private EnemyState currentEnemyState;
    private Rigidbody2D ownRigidbody;
    private float startHeight;
    /// <summary>
    /// Sign of the current bobbing direction, +1 or -1.
    /// </summary>
    private float upDown = 1;
    private float counter;
    /// <summary>
    /// Offset added to startHeight by Float to get the absolute y.
    /// </summary>
    private float currentHeight;
    private float timeStopFloatPrivate = 1f;
    /// <summary>
    /// Absolute y that adjustHeight pulls toward during and after attacks, 0.375 below the spawn
    /// height.
    /// </summary>
    private float heightDifference;
    public float timeFreezerRadius { get => timeFreezerRadiusForInspector; set => timeFreezerRadiusForInspector = value; }



    // Use this for initialization
    public void Start()
    {
        Setup();
    }

    public void Setup()
    {
        // Needs children named "HeavyAttack" and "Attacksounds". If one is missing, Find returns
        // null and the following member access throws.
        heavyAttack = transform.Find("HeavyAttack").gameObject;
        attackAudio = transform.Find("Attacksounds").gameObject.GetComponent<AudioSource>();
        startHeight = transform.position.y;
        heavyAttackXSize = heavyAttack.GetComponent<SpriteRenderer>().sprite.rect.size.x / 200;
        shockWave = Resources.Load("Shockwave") as GameObject;
        // Needs a scene object tagged "Player" that has a CharacterMove component.
        player = GameObject.FindGameObjectWithTag("Player");
        playerPosition = player.GetComponent<Transform>();
        movescript = player.GetComponent<CharacterMove>();

        currentEnemyState = EnemyState.idle;
        startingXScale = transform.localScale.x;
        trackingEnabled = true;
        enemySpawnPoint = transform.position;
        enemyStartingYPosition = transform.position.y;
        startFacingRight = facingRight;
        // Example: a spawn y of 2 gives a resting attack height of 1.625.
        heightDifference = startHeight - 0.375f;

    }

    public void FixedUpdate()
    {
        // The animator runs at the same time multiplier as the movement, so animations freeze
        // along with it.
        ownAnimator.speed = timeStopFloatPrivate;
        // Set true every step and cleared again in idle and overriding, so it stays true only
        // while tracking, attacking or stunned.
        ownAnimator.SetBool("Aggro", true);
        switch (currentEnemyState)
        {
            case EnemyState.idle:
                Float();
                ownAnimator.SetBool("Aggro", false);
                Idling();
                break;

            case EnemyState.tracking:
                Float();
                TrackPlayer();
                TurnAround();
                break;

            // Attack only starts a coroutine. That coroutine, not this switch, returns the state
            // to tracking.
            case EnemyState.attacking:
                Attack();
                break;

            case EnemyState.overriding:
                ownAnimator.SetBool("Aggro", false);
                TurnToSpawn();
                Float();
                break;
            case EnemyState.stunned:
                break;
        }

        // Runs in every state so the player can dash through the enemy even while it attacks.
        IgnorePlayerHitbox();

        currentDistanceToSpawn = Vector2.Distance(transform.position, enemySpawnPoint);

    }

    /// <summary>
    /// Both the player and the enemy need a BoxCollider2D for this toggle.
    /// </summary>
    public void IgnorePlayerHitbox()
    {
        if (movescript.currentPlayerstate == CharacterMove.Playerstate.dashing)
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), gameObject.GetComponent<BoxCollider2D>(), true);
        }
        else
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), gameObject.GetComponent<BoxCollider2D>(), false);
        }
    }

    public void Attack()
    {
        if (attackCoroutine == null)
        {
            Attacks type = (Attacks)Random.Range(0, 2);

            if (type == Attacks.fastAttack)
            {
                attackCoroutine = StartCoroutine(AttackRoutine(0));
            }

            if (type == Attacks.heavyAttack)
            {
                attackCoroutine = StartCoroutine(AttackRoutine(1));
            }
        }
    }

    /// <summary>
    /// The checks run in order. If the player is beyond aggroRange, the state becomes idle, but the
    /// move below still happens this step (with attackRange 1 and the player 6 away, both apply).
    /// </summary>
    public void TrackPlayer()
    {
        if (Vector2.Distance(transform.position, enemySpawnPoint) <= maxDistanceToSpawn)
        {
            if (Vector2.Distance(transform.position, playerPosition.position) >= aggroRange)
            {
                currentEnemyState = EnemyState.idle;
            }
            if (Vector2.Distance(transform.position, playerPosition.position) >= attackRange)
            {
                // Moves along x only, keeping y so Float controls the height.
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(playerPosition.position.x, transform.position.y), moveSpeed * timeStopFloatPrivate * Time.deltaTime);
            }
            // The attackCoroutine check blocks a new attack during the cooldown tail of
            // AttackRoutine, which sets tracking before it finishes.
            if (Vector2.Distance(transform.position, playerPosition.position) <= attackRange && attackCoroutine == null)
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

    public void TurnAround()
    {
        if (playerPosition.position.x > transform.position.x && !facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = true;
        }

        if ((playerPosition.position.x < transform.position.x) && facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = false;
        }
    }

    /// <summary>
    /// At exactly the spawn x, it restores the facing the enemy had at spawn.
    /// </summary>
    public void TurnToSpawn()
    {
        if (enemySpawnPoint.x > transform.position.x && !facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = true;
        }

        if ((enemySpawnPoint.x < transform.position.x) && facingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = false;
        }

        if(enemySpawnPoint.x == transform.position.x && facingRight != startFacingRight)
        {
            transform.localScale = new Vector2(transform.localScale.x * -1, transform.localScale.y);
            facingRight = startFacingRight;
        }
    }



    /// <summary>
    /// Uses exact float equality. Vector2.MoveTowards lands exactly on its target, so a walk back
    /// through MoveToSpawnOverride meets the test.
    /// </summary>
    public void Idling()
    {
        if (transform.position.x == enemySpawnPoint.x)
        {
            trackingEnabled = true;
            if (Vector3.Distance(transform.position, playerPosition.position) <= aggroRange)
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
    /// Attack Type:
    /// Type 0: Fast Attack
    /// Type 1: Slow Attack with height change. Deals knockback depending on facing direction
    /// </summary>
    public IEnumerator AttackRoutine(int type)
    {
        trackingEnabled = false;
        if (type == 0)
        {
            float timeLeft = 0.4f;
            coolDownTime = 1;
            // Captured once: the dash heads toward where the player was, not where they move to.
            // Its speed scales with normalized.x, so a 3-across, 4-up offset gives 0.6 × 6 = 3.6
            // units/s.
            Vector3 positionToAttack = player.transform.position;

            while (timeLeft > 0f)
            {
                adjustHeight(heightDifference);
                timeLeft -= Time.deltaTime * timeStopFloatPrivate;
                yield return null;
            }
            // Matches Float's state to the lowered height. On the next Float call, counter 0
            // resets the timer and flips upDown to +1, so bobbing restarts upward from
            // heightDifference without a jump.
            currentHeight = -0.375f;
            counter = 0;
            upDown = -1;

            ownAnimator.SetTrigger("FastAttack");
            timeLeft = 0.7f;
            fastAttack.enabled = true;
            attackAudio.clip = fastClip;
            attackAudio.Play();


            while (timeLeft > 0f)
            {
                transform.position -= new Vector3((transform.position - positionToAttack).normalized.x, 0) * Time.deltaTime * 6 * timeStopFloatPrivate;
                adjustHeight(heightDifference - 0.3f);
                timeLeft -= Time.deltaTime * timeStopFloatPrivate;
                yield return null;
            }

            timeLeft = 0.1f;
            while (timeLeft > 0f)
            {
                timeLeft -= Time.deltaTime * timeStopFloatPrivate;
                yield return null;
            }

            fastAttack.enabled = false;
        }

        if (type == 1)
        {
            float timeLeft = 1f;
            coolDownTime = 2;


            ownAnimator.SetTrigger("HeavyAttack");

            Vector3 positionToAttack = player.transform.position;

            attackAudio.clip = heavyClip;
            attackAudio.Play();

            while (timeLeft > 0f)
            {
                transform.position -= new Vector3((transform.position - positionToAttack).normalized.x, 0) * Time.deltaTime * 2.5f * timeStopFloatPrivate;
                adjustHeight(heightDifference - 0.3f);
                timeLeft -= Time.deltaTime * timeStopFloatPrivate;
                yield return null;
            }

            currentHeight = -0.375f;
            counter = 0;
            upDown = -1;
            heavyAttack.SetActive(true);
            float facingRightFloat;

            if (facingRight)
            {
                facingRightFloat = 1;
            }
            else
            {
                facingRightFloat = -1;
            }

            knockBackHeavyAttack.directionRight = facingRightFloat;
            // Spawns two shockwaves: one a sprite width ahead in the facing direction that travels
            // forward, and one at the hitbox that travels backward, so they spread outward.
            GameObject newShockWave2 = Instantiate(shockWave, new Vector3(heavyAttack.transform.position.x + heavyAttackXSize * facingRightFloat, heavyAttack.transform.position.y, heavyAttack.transform.position.z), Quaternion.identity);
            GameObject newShockWave1 = Instantiate(shockWave, heavyAttack.transform.position, Quaternion.identity);

            newShockWave1.GetComponent<Shockwave>().directionRight = (int)-facingRightFloat;
            newShockWave2.GetComponent<Shockwave>().directionRight = (int)facingRightFloat;


            timeLeft = 0.05f;
            while (timeLeft > 0f)
            {
                timeLeft -= Time.deltaTime * timeStopFloatPrivate;
                yield return null;
            }

            heavyAttack.SetActive(false);
        }
        // The first 0.4 s keeps the state at attacking, where Attack does nothing. The remaining
        // coolDownTime runs as tracking while y drifts back. For the fast attack that is 0.4 s,
        // then 1 s.
        float coolDownTimeLeft = coolDownTime + 0.4f;
        while (coolDownTimeLeft > coolDownTime)
        {
            coolDownTimeLeft -= Time.deltaTime * timeStopFloatPrivate;
            yield return null;
        }

        currentEnemyState = EnemyState.tracking;
        while (coolDownTimeLeft > 0f)
        {
            coolDownTimeLeft -= Time.deltaTime * timeStopFloatPrivate;
            adjustHeight(heightDifference);
            yield return null;
        }
        // Clearing the field only here re-enables Float and lets the next attack start.
        attackCoroutine = null;
    }






    /// <summary>
    /// Loops until x equals the spawn x exactly, which MoveTowards reaches as long as speed and
    /// time multiplier are above zero. It then hands control back to idle.
    /// </summary>
    public IEnumerator MoveToSpawnOverride()
    {
        while (transform.position.x != enemySpawnPoint.x)
        {
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(enemySpawnPoint.x, transform.position.y), moveSpeed * Time.deltaTime * timeStopFloatPrivate);
            yield return null;
        }
        currentEnemyState = EnemyState.idle;
    }



    /// <summary>
    /// Runs every physics step while the player overlaps and is not dashing. Knockback is set only
    /// when no knockback is already running. Damage is limited by the coroutine below.
    /// </summary>
    public void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player" && movescript.currentPlayerstate != CharacterMove.Playerstate.dashing)
        {
            if (movescript.knockedBackCoroutine == null)
            {
                movescript.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
                movescript.setKnockBackTime = playerKnockbackDuration;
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
    /// Rate limits touch damage to once per second of scaled game time. The wait is not affected by
    /// timeStopFloatPrivate.
    /// </summary>
    public IEnumerator LoseHealthOnTouchCoroutine()
    {
        Singleton<GameManager>.Instance.LoseHealth((int)onTouchDamageForPlayer);
        yield return new WaitForSeconds(1f);
        loseHealthOnTouchCoroutine = null;
    }

    /// <summary>
    /// Bob speed follows a triangle over each half-cycle: floatTimeIntervall/2 − |counter −
    /// floatTimeIntervall/2| is 0 at both ends and peaks in the middle. With an interval of 2 and
    /// counter 1, the factor is 1, moving 1.5 units/s.
    /// </summary>
    private void Float()
    {
        if (attackCoroutine == null)
        {
            if (counter > 0)
            {
                counter -= Time.deltaTime * timeStopFloatPrivate;
            }
            else
            {
                counter = floatTimeIntervall;
                upDown *= -1;
            }
            currentHeight += (floatTimeIntervall / 2 - Mathf.Abs(counter - floatTimeIntervall / 2)) * Time.deltaTime * 1.5f * upDown * timeStopFloatPrivate;
            transform.position = new Vector3(transform.position.x, startHeight + currentHeight, transform.position.z);
        }
    }

    /// <summary>
    /// Moves at 1 unit/s (scaled) toward newPos and snaps once within 0.05. From y 2.0 to 1.625, it
    /// descends for about 0.33 s before snapping.
    /// </summary>
    private void adjustHeight(float newPos)
    {
        if(Mathf.Abs(transform.position.y - newPos) > 0.05f)
        {
            if(transform.position.y > newPos)
            {
                transform.position -= new Vector3(0, Time.deltaTime * timeStopFloatPrivate, 0);
            }
            else
            {
                transform.position += new Vector3(0, Time.deltaTime * timeStopFloatPrivate, 0);
            }
        }
        else
        {
            transform.position = new Vector3(transform.position.x, newPos, transform.position.z);
        }
    }
}
