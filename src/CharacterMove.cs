/*
 * Moves a 2D player character from input that GameManager collects, once per physics step in
 * FixedUpdate. Each step reads the stick and button flags, tests ground and wall contact with
 * overlap circles, and then runs the behaviour of the current Playerstate; normal movement chains
 * Move, TurnAround, WallGlide, SelectNextJumpType and Jump. Dashing, knockback, aiming, wall
 * gliding, climbing and the time field run as coroutines whose stored handles act as "already
 * running" flags, and each coroutine clears its own handle when it ends. Several of them write the
 * same Rigidbody2D gravityScale and velocity, so each restores gravity by checking timeStopFloat
 * and which other coroutines are still active. The knockedBack and aiming states are never
 * assigned in this class, so they are entered only by setting currentPlayerstate from outside,
 * with setKnockBackTime and setKnockBackVector for knockback.
 */
using UnityEngine;
using System.Collections;

public class CharacterMove : MonoBehaviour, IIsFreezable
{

    /// <summary>
    /// attacking and airAttacking have no case in FixedUpdate's switch, so in those states no
    /// movement, turning or jump logic runs; only the shared steps after the switch do.
    /// </summary>
    public enum Playerstate { normalMovement, dashing, knockedBack, attacking, airAttacking, aiming};
    /// <summary>
    /// SelectNextJumpType picks one of these each normal-movement step and Jump acts on it; with
    /// noJumpAvailable a press only starts the buffer timer.
    /// </summary>
    private enum jumpType { groundJump, airJump, wallJump, noJumpAvailable, wallClimb};
    [Header("Variables, that need to be set before launch")]
    public float knockBackImmunityTime;
    public float movementSpeed;
    /// <summary>
    /// Upper bound of the clamp Move puts on vertical velocity; the lower bound is the negated
    /// maximumNegativeYSpeedCurrent.
    /// </summary>
    [SerializeField] float maximumPositiveYSpeed;
    public float maximumNegativeYSpeedStandard;
    [SerializeField] float jumpForce;
    [SerializeField] float wallJumpBufferTime;
    [SerializeField] float wallJumpDelay;
    [SerializeField] float wallJumpForce;
    public float standardGravityScale;
    [SerializeField] float wallGlideSpeed;
    /// <summary>
    /// Radius of every overlap circle placed at the ground points and wall points.
    /// </summary>
    [SerializeField] float pointRadius;
    [SerializeField] float dashSpeed;
    [SerializeField] float dashTime;
    /// <summary>
    /// Whole seconds handed to WaitForSeconds, so the cooldown follows Time.timeScale.
    /// </summary>
    [SerializeField] int dashCooldown;
    [SerializeField] float dashcastUpwards;
    /// <summary>
    /// Length in seconds of the wind-up before a dash, during which DashCoroutine lifts the
    /// transform.
    /// </summary>
    [SerializeField] float dashCastsSpeed;
    /// <summary>
    /// Gravity scale used while timeStopFloat is zero.
    /// </summary>
    [SerializeField] float timefieldGravity;
    [SerializeField] float walkSpeed;
    /// <summary>
    /// Seconds GlideBufferCoroutine waits before releasing the player from a wall.
    /// </summary>
    [SerializeField] float glideBuffer;
    /// <summary>
    /// Passed to AddForce by ClimbCoroutine; the conversion to Vector2 drops z.
    /// </summary>
    [SerializeField] Vector3 wallClimbSpeed = new Vector3();
    [SerializeField] float wallClimbDelay;
    [SerializeField] float wallClimbTime;
    [SerializeField] ParticleSystem runningDust;
    public LayerMask groundLayerMask = new LayerMask();
    public LayerMask slopeLayerMask = new LayerMask();
    /// <summary>
    /// Compared with SlopeCheck, which returns rise over run, so 1 means a 45 degree slope.
    /// </summary>
    [SerializeField] float maxSlope;


    [Header("Stuff, that has to be public, don't change those")]
    public Playerstate currentPlayerstate = Playerstate.normalMovement;
    Coroutine verticalSpeedWhileAimingCoroutine;
    /// <summary>
    /// Set from maximumNegativeYSpeedStandard in Awake; Move clamps falling speed against it.
    /// </summary>
    float maximumNegativeYSpeedCurrent;
    Coroutine glideBufferCoroutine;
    /// <summary>
    /// True only during the active phase of a dash, after the wind-up.
    /// </summary>
    public bool invulnerable = false;
    float timeFreezerRadiusPrivate = 0.0f;

    /// <summary>
    /// Stays non-null through the knockback and the knockBackImmunityTime wait after it; while set,
    /// TurnAround reverses its rule, WallGlide starts no glide, no landing animation plays and
    /// FixedUpdate starts no second knockback.
    /// </summary>
    public Coroutine knockedBackCoroutine = null;
    /// <summary>
    /// FixedUpdate passes this and setKnockBackVector to KnockedBackCoroutine when it starts; the
    /// coroutine resets both to zero at the end.
    /// </summary>
    public float setKnockBackTime;
    public Vector2 setKnockBackVector;

    GameObject[] playerSprites;
    Coroutine timefieldCoroutine = null;
    Rigidbody2D ownRigidbody;
    Collider2D[] overlappingColliders;
    SpriteRenderer indicatorRenderer;
    Animator ownAnimator;
    Puppet2D_GlobalControl puppet;

    Collider2D[] colliders;

    /// <summary>
    /// Cleared by ReadInput when a dash starts and set again by DashCooldownTimer.
    /// </summary>
    public bool dashAvailable;
    float dashCountDown;
    /// <summary>
    /// Set by OnTriggerEnter2D on contact during a dash and consumed by the dash loop.
    /// </summary>
    bool stopDash = false;
    Coroutine dashCoroutine;

    Coroutine dashCooldownTimer;
    Quaternion startRotation;
    /// <summary>
    /// Normalized stick direction, rewritten every step; a zero stick stays zero, which
    /// DashCoroutine uses to fall back to the facing direction.
    /// </summary>
    public Vector2 ControlStickInput = Vector2.zero;

    public  GameObject currentGround;
    [SerializeField] Transform[] groundPoints;
    public bool grounded = false;
    Coroutine glidingCoroutine;
    public bool gliding = false;
    /// <summary>
    /// False while a glide holds the player on a wall; ReadInput forces horizontal speed to zero
    /// while it is false, and GlideBufferCoroutine or a wall jump sets it back.
    /// </summary>
    bool wallRelease;
    Coroutine climbCoroutine = null;
    public ParticleSystem glideDust;
    
    [SerializeField] private Transform[] wallPointsLeft;
    [SerializeField] private Transform[] wallPointsRight ;

    bool wallCheckRight;
    bool wallCheckLeft;
    /// <summary>
    /// Set to wallJumpDelay by a wall jump and counted down by WallGlide; while above zero Move
    /// blends the push-off with stick input.
    /// </summary>
    float wallJumpTimer;
    bool wallJumpLeft;

    jumpType nextJumpType;
    bool airJumpAvailable;
    Coroutine walljumpBufferingCoroutine;
    bool wallJumpBuffered = false;

    [SerializeField] bool jumpDustReady = false;
    public ParticleSystem jumpDust;

    /// <summary>
    /// Seconds since the player last touched ground; isGrounded resets it and CountAerialTime
    /// advances it.
    /// </summary>
    float aerialTime = 0f;

    public bool facingRight;

   
    // Other Variables
    float horizontalControlStickInput;
    float verticalControlStickInput;
    /// <summary>
    /// Added to horizontal velocity by Move and subtracted in TurnAround; isGrounded zeroes it
    /// whenever no ground is found.
    /// </summary>
    public Vector3 plattformVelocity = Vector3.zero;
    float normalizedMovementSpeed;

    public Cloth scarfCloth;

    /// <summary>
    /// A value of exactly zero means the player is inside a time field, which starts
    /// TimefieldCoroutine.
    /// </summary>
    float timeStopFloatPrivate = 1f;
    public float timeStopFloat
    {
        get { return timeStopFloatPrivate; }
        set { timeStopFloatPrivate = value; }
    }

    ParticleSystem teleportEnd ;

    public float timeFreezerRadius
    {
        get { return timeFreezerRadiusPrivate; }
        set { timeFreezerRadiusPrivate = value; }
    }

    /// <summary>
    /// Counts down by the step time in FixedUpdate and stops once it reaches zero or below.
    /// </summary>
    public float laserImmune = 0;
    // Use this for initialization
    void Awake()
    {
        // Each lookup by tag or name throws if the object or component is missing from the scene.
        playerSprites = GameObject.FindGameObjectsWithTag("PlayerSprite");
        scarfCloth = GameObject.FindWithTag("Scarf").GetComponent<Cloth>();
        wallRelease = true;
        puppet = GameObject.Find("PlayerControl").GetComponent<Puppet2D_GlobalControl>();
        ownAnimator = GameObject.Find("PlayerControl").GetComponent<Animator>();
        // Move clamps falling speed against this value, so it must be set before the first physics
        // step.
        maximumNegativeYSpeedCurrent = maximumNegativeYSpeedStandard;
        ownRigidbody = GetComponent<Rigidbody2D>();
        ownRigidbody.gravityScale = standardGravityScale;
        currentPlayerstate = Playerstate.normalMovement;
        startRotation = transform.rotation;
        indicatorRenderer = GameObject.Find("Indicator").GetComponent<SpriteRenderer>();

        runningDust = GameObject.Find("RunningDust").GetComponent<ParticleSystem>();
    }


    /// <summary>
    /// Order matters: input first, then ground contact, then state logic, then FixSliding, which
    /// may override gravity set earlier in the same step.
    /// </summary>
    void FixedUpdate () {
        ReadInput();

        // Updated after ReadInput, so the running dust check in ReadInput uses the previous step's
        // value.
        grounded = isGrounded();
        if (grounded)
        {

            // isGrounded always sets currentGround before returning true; on a Platform the layer
            // weights change only when vertical velocity is exactly zero.
            if (currentGround.tag != "Platform" ||ownRigidbody.velocity.y ==0)
            {
                ownAnimator.SetLayerWeight(1, 1f);
                ownAnimator.SetLayerWeight(0, 0f);
            }
            
           
            
        }
        else if(aerialTime> 0.05f)
        {
            // Weights switch only after more than 0.05 s in the air, so brief gaps over small
            // bumps do not change them.
            ownAnimator.SetLayerWeight(0, 1f);
            ownAnimator.SetLayerWeight(1, 0f);
        }

        //TimeFreezer
        if (timeStopFloatPrivate == 0 && timefieldCoroutine == null)
        {
            // Started once when timeStopFloat becomes zero; the coroutine ends and clears this
            // handle when the value changes.
            timefieldCoroutine = StartCoroutine(TimefieldCoroutine());
        }

        switch (currentPlayerstate)
        {
            case Playerstate.normalMovement:
                Move();
                TurnAround();
                WallGlide();
                SelectNextJumpType();
                Jump();
                break;
            case Playerstate.dashing:
                TurnAround();
                // ReadInput has already cleared dashAvailable; the handle keeps the dash from
                // restarting on later steps.
                if (dashCoroutine == null)
                {
                    dashCoroutine = StartCoroutine(DashCoroutine());                    
                }
                // The cooldown runs alongside the dash, so it counts from the dash's start, not
                // its end.
                if (dashCooldownTimer == null)
                {
                    dashCooldownTimer = StartCoroutine(DashCooldownTimer());
                }
                break;
            case Playerstate.knockedBack:
                TurnAround();
                if (!gliding && !wallRelease)
                {
                    wallRelease = true;
                }
                if (knockedBackCoroutine == null)
                {
                    // Uses whatever time and vector were set before the state changed.
                    knockedBackCoroutine = StartCoroutine(KnockedBackCoroutine(setKnockBackTime, setKnockBackVector));
                }
                break;
            case Playerstate.aiming:
                if (verticalSpeedWhileAimingCoroutine == null)
                {
                    verticalSpeedWhileAimingCoroutine = StartCoroutine(VerticalSpeedWhileAimingCoroutine());
                }
                break;
        }

        // Wall checks are refreshed only by WallGlide, in normal movement; clearing gliding here
        // ends GlidingCoroutine's loop on its next frame.
        if (gliding && !wallCheckLeft && !wallCheckRight)
        {
            gliding = false;
        }

        FixSliding();
        CountAerialTime();

        if(laserImmune > 0)
        {
            // Inside FixedUpdate Time.deltaTime equals the fixed step length.
            laserImmune -= Time.deltaTime;
        }
    }


    void ReadInput()
    {
        horizontalControlStickInput = GameManager.Instance.horizontalControlStickInputLeft;
        verticalControlStickInput = GameManager.Instance.verticalControlStickInputLeft;

        // Dashing is allowed only from normal movement and off walls; the flag is cleared every
        // step whether used or not, so a press that cannot dash is dropped rather than held.
        if (GameManager.Instance.dashPressed && dashAvailable && currentPlayerstate == Playerstate.normalMovement && !wallCheckRight && !wallCheckLeft)
        {
            dashAvailable = false;
            currentPlayerstate = Playerstate.dashing;
        }
        GameManager.Instance.dashPressed = false;

        ControlStickInput = new Vector2(horizontalControlStickInput, verticalControlStickInput).normalized;

        if (wallRelease)
        {
            // On a slope steeper than maxSlope in the facing direction, input toward that side is
            // discarded so the player cannot walk up it, while input away from it still works.
            if (SlopeCheck() > maxSlope)
            {
                if (facingRight && horizontalControlStickInput > 0f || (!facingRight && horizontalControlStickInput < 0f))
                {
                    horizontalControlStickInput = 0f;
                }

            }
            // Stick bands: 0.8 or more runs at full speed, between 0.05 and 0.8 uses walkSpeed,
            // and the mirrored bands give negatives. With walkSpeed 0.5, input 0.6 gives 0.5 and
            // input -0.9 gives -1.
            if (horizontalControlStickInput >= .8f)
            {
                normalizedMovementSpeed = 1f;
            }
            else if (horizontalControlStickInput < .8f && horizontalControlStickInput > 0.05f)
            {
               
                normalizedMovementSpeed = walkSpeed;
            }
            else if (horizontalControlStickInput < -.05f && horizontalControlStickInput > -.8f)
            {
                
                normalizedMovementSpeed = -walkSpeed;
            }
            else if (horizontalControlStickInput <= -.8f)
            {
                normalizedMovementSpeed = -1f;
            }
            else
            {
                // Dead zone; exactly 0.05 or -0.05 also lands here.
                normalizedMovementSpeed = 0f;
            }
        }
        else
        {
            normalizedMovementSpeed = 0f;
        }

        
        //Track RunningDust
        if (Mathf.Abs(normalizedMovementSpeed)>0.9f && grounded)
        {
            

            // Only above 0.9 in magnitude, so normally only the full-speed band raises dust.
            if(!runningDust.isPlaying)
            {
                runningDust.Play();
            }
            runningDust.transform.position = (transform.position - new Vector3(0f, 0.32f,0f));
        }
        else
        {
            if (runningDust.isPlaying)
            {
                runningDust.Stop();
            }
        }

        // Takes the stick after any slope zeroing, not the banded speed.
        ownAnimator.SetFloat("groundMovement", Mathf.Abs(horizontalControlStickInput));
    }

    void TurnAround()
    {
        // Velocity is compared relative to the platform, so riding a moving platform does not turn
        // the player; zero relative velocity leaves facing unchanged.
        if (knockedBackCoroutine == null)
        {
            // Normally the player faces the direction of motion; each flip mirrors the dust, the
            // scarf's external acceleration and the puppet together.
            if (ownRigidbody.velocity.x - plattformVelocity.x > 0 && !facingRight)
            {
                if (scarfCloth == null)
                {
                    scarfCloth = GameObject.FindWithTag("Scarf").GetComponent<Cloth>();
                }
                runningDust.gameObject.transform.localScale = new Vector3(runningDust.gameObject.transform.localScale.x, runningDust.gameObject.transform.localScale.y * -1, runningDust.gameObject.transform.localScale.z);
                scarfCloth.externalAcceleration *= -1f;
                puppet.flip = !puppet.flip;
                facingRight = !facingRight;
            }
            if (ownRigidbody.velocity.x - plattformVelocity.x < 0 && facingRight)
            {
                if (scarfCloth == null)
                {
                    scarfCloth = GameObject.FindWithTag("Scarf").GetComponent<Cloth>();
                }
                runningDust.gameObject.transform.localScale = new Vector3(runningDust.gameObject.transform.localScale.x, runningDust.gameObject.transform.localScale.y * -1, runningDust.gameObject.transform.localScale.z);
                scarfCloth.externalAcceleration *= -1f;
                puppet.flip = !puppet.flip;
                facingRight = !facingRight;
            }
        }
        else
        {
            // During knockback and its immunity wait the rule is reversed: the player faces away
            // from the direction of motion.
            if (ownRigidbody.velocity.x - plattformVelocity.x > 0 && facingRight)
            {
                if (scarfCloth == null)
                {
                    scarfCloth = GameObject.FindWithTag("Scarf").GetComponent<Cloth>();
                }
                runningDust.gameObject.transform.localScale *= -1;
                scarfCloth.externalAcceleration *= -1f;
                puppet.flip = !puppet.flip;
                facingRight = !facingRight;
            }
            if (ownRigidbody.velocity.x - plattformVelocity.x  < 0 && !facingRight)
            {
                if (scarfCloth == null)
                {
                    scarfCloth = GameObject.FindWithTag("Scarf").GetComponent<Cloth>();
                }
                
                runningDust.gameObject.transform.localScale *= -1;
                scarfCloth.externalAcceleration *= -1f;
                puppet.flip = !puppet.flip;
                facingRight = !facingRight;
            }
        }

    }

    void Move()
    {

        // Example: movementSpeed 6, full stick right and platform x 1 give x velocity 7, with y
        // clamped.
        if (wallJumpTimer <= 0)
        {
            ownRigidbody.velocity = new Vector2(normalizedMovementSpeed * movementSpeed + plattformVelocity.x, Mathf.Clamp(ownRigidbody.velocity.y, -maximumNegativeYSpeedCurrent, maximumPositiveYSpeed));
        }
        else
        {
            if (wallJumpLeft)
            {
                // t = wallJumpTimer / wallJumpDelay falls from 1 to 0. With movementSpeed 6, t = 1
                // gives 9 away from the wall; at t = 0.5 with full stick toward it, -4.5 + 3 =
                // -1.5.
                ownRigidbody.velocity = new Vector2(-movementSpeed * 1.5f * (wallJumpTimer * (1/wallJumpDelay)) + (1-(wallJumpTimer * (1 / wallJumpDelay))) * normalizedMovementSpeed * movementSpeed, ownRigidbody.velocity.y);
            }
            if (!wallJumpLeft)
            {
                ownRigidbody.velocity = new Vector2(movementSpeed * 1.5f * (wallJumpTimer * (1 / wallJumpDelay)) + (1 -(wallJumpTimer * (1 / wallJumpDelay))) * normalizedMovementSpeed * movementSpeed, ownRigidbody.velocity.y);
            }
        }
    }

    void Jump()
    {
        if (GameManager.Instance.jumpPressed)
        {
            switch (nextJumpType)
            {
                case jumpType.noJumpAvailable:
                    //Buffer Jump
                    if (walljumpBufferingCoroutine != null)
                    {
                        StopCoroutine(walljumpBufferingCoroutine);
                    }
                    walljumpBufferingCoroutine = StartCoroutine(WalljumpBufferingCoroutine());
                    break;
                case jumpType.groundJump:
                    // Zeroing vertical velocity first makes the jump height independent of current
                    // falling or rising speed.
                    ownRigidbody.velocity = new Vector2(ownRigidbody.velocity.x, 0);
                    ownRigidbody.AddForce(new Vector2(0, jumpForce));
                    ownAnimator.SetTrigger("groundJump");
                    // Chooses one of two jump sounds with even odds.
                    float nr = Random.Range(0f, 1f);
                    if(nr > .5f)
                    {
                        Singleton<AudioManager>.Instance.jump1.Play();
                    }
                    else
                    {
                        Singleton<AudioManager>.Instance.jump2.Play();
                    }
                    break;
                case jumpType.airJump:
                    ownRigidbody.velocity = new Vector2(ownRigidbody.velocity.x, 0);
                    ownRigidbody.AddForce(new Vector2(0, jumpForce));
                    ownAnimator.SetTrigger("AirJump");
                    airJumpAvailable = false;
                    Singleton<AudioManager>.Instance.doubleJump.Play();
                    break;
                case jumpType.wallJump:
                    wallRelease = true;
                    ownAnimator.SetTrigger("Walljump");


                    // Only vertical force here; the push away from the wall comes from Move's
                    // blend through wallJumpTimer.
                    ownRigidbody.AddForce((Vector2.up * wallJumpForce));
                    // The push goes away from the side the player faces.
                    if (facingRight)
                    {
                        wallJumpLeft = true;
                    }
                    else
                    {
                        wallJumpLeft = false;
                    }
                    // Clearing gliding ends GlidingCoroutine, which then restores gravity and the
                    // air jump.
                    gliding = false;
                    wallJumpTimer = wallJumpDelay;
                    Singleton<AudioManager>.Instance.wallJump.Play();
                    break;
                case jumpType.wallClimb:
                    if (climbCoroutine == null)
                    {
                        climbCoroutine = StartCoroutine(ClimbCoroutine());
                    }
                    break;
            }
        }
        // Cleared only when Jump runs, that is in normal movement.
        GameManager.Instance.jumpPressed = false;
    }

    bool isGrounded()
    {
        // The first Ground- or Platform-tagged collider found at any point counts; later points
        // are not checked.
        foreach (Transform point in groundPoints)
        {
            //Gets all object colliders (thus groundColliders) in a circle around ground points
            colliders = Physics2D.OverlapCircleAll(point.position, pointRadius);

            

            for (int i = 0; i < colliders.Length; i++)
            {
                //Checks if the found objects are not the player and if they are ground or plattforms,
                if (colliders[i].gameObject != gameObject)
                {
                    if ((colliders[i].gameObject.tag == "Ground" ||  colliders[i].gameObject.tag == "Platform" ))
                    {
                        if (!airJumpAvailable)
                        {
                            airJumpAvailable = true;
                        }
                        if (gliding)
                        {
                            gliding = false;
                        }
                        currentGround = colliders[i].gameObject;

                        // Landing dust and step sound fire once per airborne spell, only when
                        // falling after more than 0.25 s in the air.
                        if (jumpDustReady)
                        {
                            if (ownRigidbody.velocity.y <= 0 && aerialTime > 0.25f)
                            {
                                jumpDustReady = false;
                                PlayStepSound();
                                jumpDust.transform.position = transform.position - new Vector3(0, 0.3f, 0);
                                jumpDust.Play();
                                

                                // The landing animation plays only with the stick idle and no
                                // knockback in progress.
                                if (Mathf.Abs(horizontalControlStickInput)<0.05f && (knockedBackCoroutine == null))
                                {
                                    ownAnimator.SetTrigger("LandingAnim");
                                }
                            }

                        }
                        aerialTime = 0;
                        return true;
                    }
                }
            }
        }
        // No ground at any point: platform velocity stops being added and landing effects are
        // armed again.
        currentGround = null;
        plattformVelocity = Vector3.zero;
        if (!jumpDustReady)
        {
            jumpDustReady = true;
        }
        return false;
    }
    
    /// <summary>
    /// Only Wall-tagged colliders count, so ground and platforms never register as walls.
    /// </summary>
    bool wallCheckFunction(bool directionRight)
    {
        if (directionRight)
        {
            foreach (Transform point in wallPointsRight)
            {
                //Gets all object colliders (thus groundColliders) in a circle around ground points
                Collider2D[] colliders = Physics2D.OverlapCircleAll(point.position, pointRadius);
                for (int i = 0; i < colliders.Length; i++)
                {
                    //Checks if the found objects are not the player and if they are ground,
                    if (colliders[i].gameObject != gameObject && colliders[i].gameObject.tag == "Wall")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        else
        {
            foreach (Transform point in wallPointsLeft)
            {
                //Gets all object colliders (thus groundColliders) in a circle around ground points
                Collider2D[] colliders = Physics2D.OverlapCircleAll(point.position, pointRadius);
                for (int i = 0; i < colliders.Length; i++)
                {
                    //Checks if the found objects are not the player and if they are ground,
                    if (colliders[i].gameObject != gameObject && colliders[i].gameObject.tag == "Wall")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
       
    }

    void WallGlide()
    {
        wallCheckRight = wallCheckFunction(true);
        wallCheckLeft = wallCheckFunction(false);
        // When no glide holds the player, horizontal movement is released again.
        if (!gliding && !wallRelease)
        {
            wallRelease = true;
        }
        if(wallJumpTimer >0)
        {
            // Decremented only here, so the wall jump blend pauses outside normal movement.
            wallJumpTimer -= Time.deltaTime;
        }
        if ((climbCoroutine==null)&&(knockedBackCoroutine==null)){
            // A glide starts only while pushing into a touched wall, and not during a climb or
            // knockback.
            if ((horizontalControlStickInput > 0 && wallCheckRight) || (horizontalControlStickInput < 0 && wallCheckLeft))
            {
                if (glidingCoroutine == null)
                {
                    glidingCoroutine = StartCoroutine(GlidingCoroutine());
                }
            }
        }

        ownAnimator.SetBool("Gliding", gliding);
    }

    /// <summary>
    /// Runs in two phases: a wind-up of dashCastsSpeed seconds with the indicator shown, then
    /// dashTime seconds of motion with sprites hidden and invulnerable set.
    /// </summary>
    IEnumerator DashCoroutine ()
    {
        if (stopDash)
        {
            stopDash = false;
        }
        ownRigidbody.gravityScale = 0f;
        ownRigidbody.velocity = Vector3.zero;
        float remainingTime = dashTime;
        float remainingDashCastTime = dashCastsSpeed;

        indicatorRenderer.enabled = true;

        ownAnimator.SetTrigger("Dash");

        // Each frame lifts the transform by dashcastUpwards times the remaining wind-up, so the
        // rise slows toward the end.
        while (remainingDashCastTime >= 0)
        {
            remainingDashCastTime -= Time.deltaTime;
            transform.position = transform.position + new Vector3(0,dashcastUpwards * remainingDashCastTime);
            
            yield return null;
        }
        indicatorRenderer.enabled = false;
       
        foreach (GameObject playerSprite in playerSprites)
        {
            playerSprite.SetActive(false);
        }

        invulnerable = true;

        // Direction is read after the wind-up, and ReadInput keeps refreshing ControlStickInput
        // meanwhile, so the stick aims during the wind-up.
        if (ControlStickInput == Vector2.zero)
        {
            if (facingRight)
            {
                ControlStickInput = Vector2.right;
            }
            else
            {
                ControlStickInput = Vector2.left;
            }
        }
        ownRigidbody.velocity = ControlStickInput * dashSpeed;
        Vector2 dir = ControlStickInput;

        Singleton<AudioManager>.Instance.dash.Play();

        ownRigidbody.gravityScale = 0f;

        while (remainingTime >= 0)
        {
            remainingTime -= Time.deltaTime;
            // Speed falls linearly from dashSpeed to half of it; with dashSpeed 20 the dash starts
            // near 20 and ends near 10.
            ownRigidbody.velocity = dir * dashSpeed * (remainingTime+ dashTime) / (2 * dashTime);

            if (stopDash)
            {
                // A contact sets the remaining time to zero, so one more frame runs at about half
                // speed before the loop exits.
                remainingTime = 0;
                stopDash = false;
            }

            yield return null;
        }

        invulnerable = false;

        foreach (GameObject playerSprite in playerSprites)
        {
            playerSprite.SetActive(true);
        }

        // Gravity returns to the time field value if the player is still inside a field.
        if (timeStopFloatPrivate != 0)
        {
            ownRigidbody.gravityScale = standardGravityScale;
        }
        else
        {
            ownRigidbody.gravityScale = timefieldGravity;
        }

        // Velocity is zeroed and state returned to normal movement before the handle is cleared.
        ownRigidbody.velocity = Vector2.zero;
        currentPlayerstate = Playerstate.normalMovement;
        transform.rotation = startRotation;
        dashCoroutine = null;
    }

    void OnTriggerEnter2D (Collider2D col)
    {
        // Reacts to trigger contacts only while dashing, setting the flag the dash loop checks.
        if (currentPlayerstate == Playerstate.dashing)
        {
            if(col.tag == "Ground" || col.tag == "Wall" || col.tag == "Environment")
            {
                stopDash = true;
            }
        }
    }

    IEnumerator DashCooldownTimer()
    {
        yield return new WaitForSeconds(dashCooldown);
        // Clears its handle so the next dash can start a new timer.
        dashAvailable = true;
        dashCooldownTimer = null;
    }

    void SelectNextJumpType()
    {
        // Priority: ground jump, then air jump, then wall jump or wall climb while gliding.
        if (grounded)
        {
            nextJumpType = jumpType.groundJump;
        }
        else
        {
            nextJumpType = jumpType.noJumpAvailable;
            // The air jump needs no wall contact and doubleJumpEnabled set on GameManager.
            if (airJumpAvailable && !wallCheckRight && !wallCheckLeft && GameManager.Instance.doubleJumpEnabled)
            {
                nextJumpType = jumpType.airJump;
            }
            else
            {
                if (gliding)
                {
                   
                    
                    // Stick pointing away from the facing side gives a wall jump; neutral or
                    // toward the wall gives a climb.
                    if (facingRight && horizontalControlStickInput < - 0f || (!facingRight && horizontalControlStickInput > 0f))
                    {
                        nextJumpType = jumpType.wallJump;
                    }
                    else
                    {
                        nextJumpType = jumpType.wallClimb;
                    }
                    
                }
            }
        }

        
    }

    /// <summary>
    /// wallJumpBuffered stays true for wallJumpBufferTime seconds of frame time.
    /// </summary>
    IEnumerator WalljumpBufferingCoroutine()
    {
        wallJumpBuffered = true;
        float timeLeft = wallJumpBufferTime;

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            yield return null;
        }
        wallJumpBuffered = false;
        walljumpBufferingCoroutine = null;
    }

    IEnumerator GlidingCoroutine()
    {

        // With wallRelease false, ReadInput zeroes horizontal speed, so Move leaves only platform
        // velocity.
        wallRelease = false;
        gliding = true;

        // Gravity is off; the loop below sets the fall speed directly.
        ownRigidbody.gravityScale = 0f;
        glideDust.Play();
        Singleton<AudioManager>.Instance.wallSlide.Play();

        while (gliding)
        {
            // Neutral stick or stick away from the touched wall starts the release timer.
            if((horizontalControlStickInput >=0 && wallCheckLeft) || (horizontalControlStickInput <= 0 && wallCheckRight))
            {
                if(glideBufferCoroutine == null)
                {
                    glideBufferCoroutine =  StartCoroutine(GlideBufferCoroutine(facingRight));
                }
            }

            // Eases vertical speed toward -wallGlideSpeed; with y 0, wallGlideSpeed 2 and 0.02 s
            // frames, the first frame gives -0.2.
            ownRigidbody.velocity = Vector2.Lerp (ownRigidbody.velocity, new Vector2(ownRigidbody.velocity.x, -wallGlideSpeed), Time.deltaTime * 5);
            
            glideDust.transform.position = facingRight ? transform.position + new Vector3(.28f, 0.15f, 0) : transform.position + new Vector3(-.28f, .15f, 0);
            yield return null;
        }

        // A climb sets its own gravity, so it is not overwritten here.
        if (climbCoroutine == null)
        {
            if (timeStopFloatPrivate != 0)
            {
                ownRigidbody.gravityScale = standardGravityScale;
            }
            else
            {
                ownRigidbody.gravityScale = timefieldGravity;
            }
        }

        glideDust.Stop();
        Singleton<AudioManager>.Instance.wallSlide.Stop();

        // Leaving a wall always restores the air jump.
        airJumpAvailable = true;
        glidingCoroutine = null;
    }

    /// <summary>
    /// Eases horizontal velocity to zero over 0.4 s from its value at the start, leaving vertical
    /// velocity alone.
    /// </summary>
    IEnumerator VerticalSpeedWhileAimingCoroutine()
    {
        float timeLeft = 0.4f;
        float startXVelocity = ownRigidbody.velocity.x;

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            // Leaving the aiming state ends the loop and sets horizontal velocity to zero that
            // frame.
            if (currentPlayerstate != Playerstate.aiming)
            {
                timeLeft = 0f;
            }

            // Example: a start x of 5 gives 2.5 after 0.2 s.
            ownRigidbody.velocity = new Vector2(startXVelocity * (timeLeft / 0.4f), ownRigidbody.velocity.y);
            yield return null;
        }

        verticalSpeedWhileAimingCoroutine = null;
    }

    public IEnumerator KnockedBackCoroutine(float knockBackTime, Vector2 knockBackVector)
    {
        // Drops the player off any wall at once.
        ownAnimator.SetBool("KnockedBack", true);
        gliding = false;
        wallRelease = true;

        float timeLeft = knockBackTime;
        // A zero vector keeps the current velocity. The x part then decays linearly toward zero
        // over knockBackTime.
        if (knockBackVector != Vector2.zero)
        {
            ownRigidbody.velocity = knockBackVector;
        }
        knockBackVector = ownRigidbody.velocity;

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            // Example: knockback x 6 and knockBackTime 0.5 give 3 after 0.25 s; a time of zero
            // skips the loop.
            ownRigidbody.velocity = new Vector2(knockBackVector.x * (timeLeft / knockBackTime), ownRigidbody.velocity.y);

            yield return null;
        }

        // Movement resumes here, but the handle stays set through the immunity wait below.
        currentPlayerstate = Playerstate.normalMovement;
        setKnockBackTime = 0;
        setKnockBackVector = Vector2.zero;
        ownAnimator.SetBool("KnockedBack", false);
        // Drops any jump pressed during knockback and cancels any wall jump blend.
        GameManager.Instance.jumpPressed = false;
        wallJumpTimer = 0f;
        yield return new WaitForSeconds(knockBackImmunityTime);
        knockedBackCoroutine = null;
    }

    IEnumerator TimefieldCoroutine()
    {
        // A running dash keeps zero gravity and restores it itself when it ends.
        if (dashCoroutine == null)
        {
            ownRigidbody.gravityScale = timefieldGravity;
        }

        while (timeStopFloatPrivate == 0)
        {
            // Falls faster than 3 are slowed by 25 per second; at y -10 with 0.02 s frames, by 0.5
            // each frame.
            if(ownRigidbody.velocity.y < -3)
            {
                ownRigidbody.velocity = new Vector2(ownRigidbody.velocity.x,  ownRigidbody.velocity.y + (Time.deltaTime * 25));
            }
            yield return null;
        }

        // Gliding and dashing manage their own gravity, so it is restored here only outside both.
        if (!gliding && dashCoroutine == null)
        {
            ownRigidbody.gravityScale = standardGravityScale;
        }
        timefieldCoroutine = null;
    }

    IEnumerator GlideBufferCoroutine(bool direction)
    {
        bool release = true;
        float timeLeft = glideBuffer;
        // Grants the air jump as soon as the release timer starts.
        if (!airJumpAvailable)
        {
            airJumpAvailable = true;
        }

        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;

            // Pushing back into a touched wall cancels the release and keeps the glide.
            if ((horizontalControlStickInput > 0 && wallCheckRight) || (horizontalControlStickInput < 0 && wallCheckLeft))
            {
                release = false;
                timeLeft = 0;
            }

            yield return null;
        }

        // Only a full wait without pushing back ends the glide.
        wallRelease = release;
        if (wallRelease)
        {
            gliding = false;
        }
        glideBufferCoroutine = null;
    }
    
    IEnumerator ClimbCoroutine()
    {
        // Gravity returns during the climb; the force below gives the push.
        float timeLeft = wallClimbTime;
        ownRigidbody.gravityScale = standardGravityScale;

        gliding = false;
        ownRigidbody.velocity = Vector3.zero;
        ownAnimator.SetTrigger("Climb");
        ownRigidbody.AddForce(wallClimbSpeed);

        Singleton<AudioManager>.Instance.wallJump.Play();

        // Keeps the NearWall animation flag updated for wallClimbTime seconds; a non-null handle
        // blocks new glides meanwhile.
        while (timeLeft >0)
        {
            timeLeft -= Time.deltaTime;
            ownAnimator.SetBool("NearWall", wallAnimFix());
            yield return null;
        }

        climbCoroutine = null;
    }

    bool wallAnimFix()
    {
        // False only when the only wall contact is on the facing side; true for a wall behind or
        // no wall at all.
        if((wallCheckRight && !facingRight) || (facingRight && wallCheckLeft) || (!wallCheckLeft && !wallCheckRight))
        {
            return true;
        }
        return false;
    }

    void PlayStepSound()
    {
        float nr = Random.Range(0f, 1f);
        AudioSource step = Singleton<AudioManager>.Instance.step1;

        // Odds: step1, step2 and step3 get 30 percent each; step4 to step7 get 2.5 percent each.
        if (nr < 0.3f)
        {
            step = Singleton<AudioManager>.Instance.step1;
        }
        else if (nr < 0.6f)
        {
            step = Singleton<AudioManager>.Instance.step2;
        }
        else if (nr < 0.9f)
        {
            step = Singleton<AudioManager>.Instance.step3;
        }
        else if(nr < 0.925f)
        {
            step = Singleton<AudioManager>.Instance.step4;
        }
        else if (nr < 0.95f)
        {
            step = Singleton<AudioManager>.Instance.step5;
        }
        else if (nr < 0.975f)
        {
            step = Singleton<AudioManager>.Instance.step6;
        }
        else if (nr >= 0.975f)
        {
            step = Singleton<AudioManager>.Instance.step7;
        }


        step.Play();
    }

    void FixSliding()
    {
        // Skipped during a dash or any wall contact, so those keep their own gravity.
        if (dashCoroutine == null && wallCheckLeft==false && wallCheckRight == false)
        {
            // Standing still on ground turns gravity off so the body does not creep down slopes.
            if (Mathf.Abs(horizontalControlStickInput) < 0.05f && grounded)
            {
                ownRigidbody.gravityScale = 0f;
            }
            else
            {
                // Any value other than exactly 1, not only zero, selects timefieldGravity here.
                if (timeStopFloatPrivate == 1)
                {
                    ownRigidbody.gravityScale = standardGravityScale;
                }
                else
                {
                    ownRigidbody.gravityScale = timefieldGravity;
                }
            }
        }
    }

    void CountAerialTime()
    {
        // Advances after isGrounded has run, so isGrounded sees the time up to the previous step.
        if (grounded == false)
        {
            aerialTime += Time.deltaTime;
        }
    }

    float SlopeCheck()
    {
        RaycastHit2D slopeHit;
        if (facingRight)
        {
            // Casts 1.5 units down from 0.3 ahead of and 1 above the player, against
            // slopeLayerMask only.
            slopeHit = Physics2D.Raycast(this.transform.position + new Vector3(0.3f, 1f, 0f), -Vector2.up, 1.5f, slopeLayerMask);
        }
        else
        {
            slopeHit = Physics2D.Raycast(this.transform.position + new Vector3(-0.3f, 1f, 0f), -Vector2.up, 1.5f, slopeLayerMask);
        }

        if (slopeHit.collider != null)
        {
            // Rise over run of the hit surface: flat gives 0 and 45 degrees gives 1; a vertical
            // surface gives infinity in float division, which exceeds any maxSlope.
            return Mathf.Abs(slopeHit.normal.x / slopeHit.normal.y);
        }
        return 0;
    }
}
