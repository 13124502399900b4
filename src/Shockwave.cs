/*
 * A shockwave that moves sideways, fades, flattens and slows over lifeTime, then destroys itself.
 * Touching the player knocks them back in its travel direction and deals damage at most every 0.5
 * s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shockwave : MonoBehaviour
{

    [Header("Variables, that need to be set before launch")]

    [SerializeField] float shockwaveSpeed;
    [SerializeField] float lifeTime;
    float lifeTimeLeft;
    [SerializeField] private Vector2 playerKnockbackVector;
    [SerializeField] private float playerKnockbackTime;
    [SerializeField] private float onTouchDamageForPlayer;

    [Header("Stuff, that has to be public, don't change those")]
    public int directionRight;
    SpriteRenderer ownSpriteRenderer;
    Coroutine moveShockWaveCoroutine;
    Coroutine loseHealthOnTouchCoroutine;
    Color startColor;

    Vector3 originalScale;
    CharacterMove playerMovementScript;

    // Start is called before the first frame update
    void Start()
    {
        ownSpriteRenderer = GetComponent<SpriteRenderer>();
        lifeTimeLeft = lifeTime;
        startColor = ownSpriteRenderer.color;
        originalScale = transform.localScale;

        // The color and scale the coroutine works from are cached before it is launched.
        moveShockWaveCoroutine = StartCoroutine(MoveShockWaveCoroutine());
        playerMovementScript = GameObject.FindWithTag("Player").GetComponent<CharacterMove>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator MoveShockWaveCoroutine()
    {
        while(lifeTimeLeft > 0)
        {
            // Each frame uses the remaining fraction f = lifeTimeLeft / lifeTime: alpha is f,
            // height is 0.5 + f/2 of the original, and speed is shockwaveSpeed × f. For example,
            // with lifeTime 2, after 1 s f is 0.5, so alpha is 0.5, height is 0.75, and speed is
            // halved.
            ownSpriteRenderer.color = new Color(startColor.r, startColor.g, startColor.b, lifeTimeLeft / lifeTime);
            transform.localScale = new Vector3(originalScale.x, originalScale.y * (0.5f + (lifeTimeLeft / lifeTime / 2)), originalScale.z);
            transform.position = new Vector3(transform.position.x + shockwaveSpeed * (lifeTimeLeft / lifeTime) * directionRight * Time.deltaTime, transform.position.y, transform.position.z);
            lifeTimeLeft -= Time.deltaTime;
            yield return null;
        }
        // Destroying the object also ends any running damage-gate coroutine.
        Destroy(this.gameObject);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            // Knockback applies on each entry, even mid-dash.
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
        // The cast truncates fractional damage.
        GameManager.Instance.LoseHealth((int)onTouchDamageForPlayer);
        yield return new WaitForSeconds(0.5f);
        loseHealthOnTouchCoroutine = null;
    }
}
