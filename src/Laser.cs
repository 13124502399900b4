/*
 * A beam that plays its Laser animation when activate is set and damages the player on contact. It
 * uses the player's laserImmune timer and its own collider to limit hits.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    [SerializeField] int damage;
    public bool activate;

    Animator ownAnimator;
    BoxCollider2D ownBoxCollider;

    CharacterMove playerMovementScript;
    CameraShatter shatter;

    void Start()
    {
        ownAnimator = GetComponent<Animator>();
        ownBoxCollider = GetComponent<BoxCollider2D>();
        playerMovementScript = FindObjectOfType<CharacterMove>();
        
        shatter = FindObjectOfType<CameraShatter>();
    }

    // Update is called once per frame
    void Update()
    {
        if (activate)
        {
            // The flag is reset at once, so setting it fires the animation trigger only once.
            activate = false;
            ownAnimator.SetTrigger("Laser");
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && playerMovementScript.laserImmune <= 0 && !playerMovementScript.invulnerable)
        {
            // The 0.5 s immunity is stored on the player, so it also covers hits from other
            // lasers. Disabling this collider stops repeat hits until EnableCollider runs.
            playerMovementScript.laserImmune = 0.5f;
            ownBoxCollider.enabled = false;
            GameManager.Instance.LoseHealth(damage);
        }
    }

    public void EnableCollider()
    {
        ownBoxCollider.enabled = true;
    }

    public void DisableCollider()
    {
        ownBoxCollider.enabled = false;
    }

    public void Shatter()
    {
        shatter.longShatterNow = true;
    }
}
