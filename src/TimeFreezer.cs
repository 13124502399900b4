/*
 * Drives an object that trails the player, flies to a chosen target and there grows into a field,
 * setting the target's timeStopFloat to 0 while draining shared energy in GameManager. FixedUpdate
 * moves it and refills energy only while no field coroutine runs; TimeFreezeTarget sets
 * followingObject and followPlayerMode, and straying past maxDistanceToPlayer forces follow mode
 * back on. The stored coroutine handle marks an active field until the field ends.
 */
using UnityEngine;
using System.Collections;

public class TimeFreezer : MonoBehaviour {
    [Header("Variables, that need to be set before launch")]
    [SerializeField]
    float timefieldExpansionTime;
    [SerializeField]
    float maxDistanceToPlayer;
    [Header("Stuff, that has to be public, don't change those")]
    Transform playerTransform;
    CharacterMove playerMovementScript;
    Coroutine loadRangedAttackCoroutine;
    CircleCollider2D ownCircleCollider;
    float trailRendererStandardTime;
    public GameObject followingObject;
    Color startColor;
    Rigidbody2D ownRigidbody;
    Vector3 originalLocalScale;
    TimeFreezeTarget timeFreezeTarget;    
    bool timeFreezeAvailable;
    float facingRightFactor;
    Coroutine timeFieldCoroutine;
    Vector3 offsetVector;
    float followSpeed;

    void Start() {
        // Energy starts full; it refills by Time.deltaTime / 2 per physics step, about 0.5 per
        // second, and a field drains it at 1 per second.
        GameManager.Instance.currentTimestopEnergy = GameManager.Instance.maximumTimestopEnergy;
        ownCircleCollider = GetComponent<CircleCollider2D>();
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        playerMovementScript = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMove>();
        ownRigidbody = GetComponent<Rigidbody2D>();
        originalLocalScale = transform.localScale;
        timeFreezeTarget = GameObject.Find("TimeFreezeTarget").GetComponent<TimeFreezeTarget>();
        transform.position = playerTransform.position;
        followingObject = playerTransform.gameObject;
        StartCoroutine(ChangeOffsetVector());
    }
    void FixedUpdate () {
        if (timeFieldCoroutine == null) {
            FollowObject();
            if(GameManager.Instance.currentTimestopEnergy < GameManager.Instance.maximumTimestopEnergy) {
                GameManager.Instance.currentTimestopEnergy += Time.deltaTime / 2;                                                          
            }
        }
    }

    void Update () {
        GetInformations();
    }

    void GetInformations() {
        if (playerMovementScript.facingRight) {
            // Inverted because the x offset is subtracted below: facing right, the freezer sits at
            // target.x + offsetVector.x, which is mostly negative, so it trails behind.
            facingRightFactor = -1;
        }
        else {
            facingRightFactor = 1;
        }
    }
    
    void OnTriggerEnter2D (Collider2D col) {
        // The player's timeStopFloat is set to 0 only on a GravityField target, and leaving
        // restores it to 1.
        if (col.tag == "Player" && followingObject.tag == "GravityField") {
            IIsFreezable isFreezeableScript = col.gameObject.GetComponent<IIsFreezable>();
            if (isFreezeableScript != null) {
                isFreezeableScript.timeStopFloat = 0;
            }
        }
    }


    void OnTriggerExit2D (Collider2D col) {
        if (col.tag == "Player") {
            IIsFreezable isFreezeableScript = col.gameObject.GetComponent<IIsFreezable>();
            if (isFreezeableScript != null) {
                isFreezeableScript.timeStopFloat = 1;
            }
        }
    }

    void FollowObject() {
        if (timeFreezeTarget.followPlayerMode) {
            // The lerp factor grows with distance to the player: 2 units away with a 0.02 s step
            // closes 4% of the gap, so it catches up faster when far.
            followSpeed = (transform.position - playerTransform.position).magnitude;
            transform.position = Vector3.Lerp(transform.position, followingObject.transform.position - new Vector3(facingRightFactor * offsetVector.x, offsetVector.y, offsetVector.z), Time.deltaTime * followSpeed);
        }
        else {
            followSpeed = 10;
            // Toward a target it moves straight at a fixed 10 units per second.
            transform.position = transform.position - (transform.position -  followingObject.transform.position).normalized * Time.deltaTime * followSpeed;
        }
        if ((transform.position - playerTransform.position).magnitude > maxDistanceToPlayer) {
            timeFreezeTarget.followPlayerMode = true;
        }
        // Following the player never starts a field.
        if((transform.position - followingObject.transform.position).magnitude < 0.1f && timeFieldCoroutine == null && followingObject != playerTransform.gameObject) {
            timeFieldCoroutine = StartCoroutine(TimeFieldCoroutine());
        }  
    }
    IEnumerator TimeFieldCoroutine() {
        transform.position = followingObject.transform.position;
        if (followingObject.tag == "GravityField") {
            ownCircleCollider.enabled = true;
        }
        GameObject frozenObject = followingObject;
        IIsFreezable thisIIsFreezeable = frozenObject.GetComponent<IIsFreezable>();
        // Scale is original × (elapsed × radius + 1), so radius 2 over 1 s of expansion ends at
        // three times the size.
        float timefieldMaximumRange = thisIIsFreezeable.timeFreezerRadius;
        thisIIsFreezeable.timeStopFloat = 0;
        ownCircleCollider.enabled = true;
        ownRigidbody.velocity = Vector2.zero;
        float timeLeft = 0;
        Singleton<AudioManager>.Instance.weaponActive.Play();
        Singleton<AudioManager>.Instance.weaponActive.volume = 0;
        // Running out of energy cuts expansion short; the elapsed time reached here sets how long
        // the shrink lasts.
        while (timeLeft <= timefieldExpansionTime && GameManager.Instance.currentTimestopEnergy > 0) {
            Singleton<AudioManager>.Instance.weaponActive.volume += Time.deltaTime / timefieldExpansionTime;
            timeLeft += Time.deltaTime;
            GameManager.Instance.currentTimestopEnergy -= Time.deltaTime;
            transform.localScale = originalLocalScale * (timeLeft * timefieldMaximumRange + 1);
            yield return null;
        }
        Singleton<AudioManager>.Instance.weaponIdle.Stop();
        // Holds until energy is gone, the freezer is too far from the player, or followingObject
        // is reassigned, such as back to the player.
        while (GameManager.Instance.currentTimestopEnergy > 0 && (transform.position - playerTransform.position).magnitude < maxDistanceToPlayer) {
            GameManager.Instance.currentTimestopEnergy -= Time.deltaTime;
            if (followingObject != frozenObject) {
                break;
            }
            yield return null;
        }
        ownCircleCollider.enabled = false;
        Singleton<AudioManager>.Instance.weaponActive.Stop();
        Singleton<AudioManager>.Instance.weaponIdle.Play();
        // Shrinks over the same time the expansion took, mirroring the scale formula, while the
        // active sound fades out.
        while (timeLeft >= 0) {
            Singleton<AudioManager>.Instance.weaponActive.volume -= Time.deltaTime / timefieldExpansionTime;
            timeLeft -= Time.deltaTime;
            transform.localScale = originalLocalScale * (timeLeft * timefieldMaximumRange + 1);
            yield return null;
        }
        Singleton<AudioManager>.Instance.weaponActive.Stop();
        if (ownCircleCollider.enabled) {
            ownCircleCollider.enabled = false;
        }
        // Restoring timeStopFloat and scale and clearing the handle let FixedUpdate resume
        // following, refilling and starting the next field.
        thisIIsFreezeable.timeStopFloat = 1;
        transform.localScale = originalLocalScale;
        timeFieldCoroutine = null;
    }

    IEnumerator ChangeOffsetVector() {
        float xJitter = Random.Range(-0.6f, 0.5f);
        float yJitter = Random.Range(-1.2f, 0);
        // x falls between -1.05 and 0.05 and y between -0.75 and 0.45, redrawn every 0.5 to 2
        // seconds so the trailing position wanders.
        offsetVector = new Vector3(-0.45f + xJitter, 0.45f + yJitter , 0);
        yield return new WaitForSeconds(Random.Range(0.5f, 2));
        StartCoroutine(ChangeOffsetVector());
    }
}
