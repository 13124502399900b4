/*
 * A three-life boss controlled by bossPhase. Phase 0 waits for startBossfight, then runs an intro
 * with input off before moving to phase 1. Phases 1 and 2 keep firing random laser patterns, with
 * phase 2 using its own interval. Touching the boss's trigger fires the big laser and opens a
 * timed window in which the button colliders are on. If every child IButton reports pressed in
 * that window, the boss loses a life and a 10 s cooldown blocks the next window. Phase 2 starts at
 * the end of an attack once life is 2 or less, and at 0 the boss object is deactivated.
 */
using UnityEngine.UI;
using System.Collections;
using UnityEngine;

public class Bossfight : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float startWaitTime;
    [SerializeField] private float timeBetweenAttacks;
    [SerializeField] private float laserIntervallPhase1;
    [SerializeField] private float laserIntervallPhase2;
    [SerializeField] private float timeToPressButtons;

    [Header("Stuff, that has to be public, don't change those")]
    public bool startBossfight;
    /// <summary>
    /// 0 is the intro, 1 and 2 are the attack phases. Other values do nothing in Update.
    /// </summary>
    private int bossPhase = 0;
    private int bossLife = 3;
    private CameraFollow cameraFollow;
    private Coroutine startBossfightCoroutine;
    private CharacterMove playerMovementScript;
    private GameObject player;
    private Coroutine firstAttackCoroutine;
    public Laser[] verticalLasers;
    private bool invulnerable = true;
    /// <summary>
    /// Read from child IButton components for press state, separate from buttonGOs, whose colliders
    /// are toggled.
    /// </summary>
    private IButton[] buttons;
    public Coroutine vulnerabilityTimeCoroutine;
    [SerializeField] private Laser bigLaser;
    private Coroutine cooldownAfterDamageTakenCoroutine;
    [SerializeField] private GameObject[] buttonGOs;

    private void Start()
    {
        cameraFollow = FindObjectOfType<CameraFollow>();
        playerMovementScript = FindObjectOfType<CharacterMove>();
        player = playerMovementScript.gameObject;
        buttons = GetComponentsInChildren<IButton>();

        // Button colliders stay off until a vulnerability window opens.
        foreach (GameObject g in buttonGOs)
        {
            g.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    private void Update()
    {
        switch (bossPhase)
        {
            case 0:
                if (startBossfight && startBossfightCoroutine == null)
                {
                    startBossfightCoroutine = StartCoroutine(StartBossfightCoroutine());
                }
                break;
            case 1:
                CheckButtons();
                // A type from 1 to 3 is drawn every frame but used only when no attack is running.
                int type = Random.Range(0, 3) + 1;
                if (firstAttackCoroutine == null)
                {
                    firstAttackCoroutine = StartCoroutine(AttackCoroutine(type, laserIntervallPhase1));
                }
                break;
            case 2:
                CheckButtons();
                int type2 = Random.Range(0, 3) + 1;
                if (firstAttackCoroutine == null)
                {
                    firstAttackCoroutine = StartCoroutine(AttackCoroutine(type2, laserIntervallPhase2));
                }
                break;
        }
    }

    private IEnumerator StartBossfightCoroutine()
    {
        cameraFollow.bossFightMode = true;
        // Player input is off for startWaitTime, then on for 3 s more before attacks begin.
        Singleton<GameManager>.Instance.inputEnabled = false;
        yield return new WaitForSeconds(startWaitTime);
        Singleton<GameManager>.Instance.inputEnabled = true;
        yield return new WaitForSeconds(3f);
        bossPhase = 1;
    }

    private IEnumerator AttackCoroutine(int type, float laserIntervall)
    {
        switch (type)
        {
            case 1:
                // Fires every vertical laser in turn, in array order or reverse, chosen by a coin
                // flip.
                int random = Random.Range(0, 2);
                if (random == 0)
                {
                    foreach (Laser lsr in verticalLasers)
                    {
                        lsr.activate = true;
                        yield return new WaitForSeconds(laserIntervall);
                    }
                }
                else
                {
                    for (int i = verticalLasers.Length - 1; i >= 0; i--)
                    {
                        verticalLasers[i].activate = true;
                        yield return new WaitForSeconds(laserIntervall);
                    }
                }
                break;

            case 2:
                // Fires 20 random pairs, each laser paired with the one 6 indices away (2 with 8,
                // 7 with 1). Index 5 can be drawn, so the array needs at least 12 lasers.
                for (int i = 0; i < 20; i++)
                {
                    int laserIndex = Random.Range(0, verticalLasers.Length - 1);
                    verticalLasers[laserIndex].activate = true;
                    if (laserIndex >= 6)
                    {
                        verticalLasers[laserIndex - 6].activate = true;
                    }
                    else
                    {
                        verticalLasers[laserIndex + 6].activate = true;
                    }
                    yield return new WaitForSeconds(laserIntervall * 1.5f);
                }
                break;

            case 3:
                // Fires 15 times at the laser whose x is nearest the player. If none is within 10
                // units, the first laser fires.
                for (int i = 0; i < 15; i++)
                {
                    float closestDistance = 10f;
                    Laser closestLaser = verticalLasers[0];

                    foreach (Laser lsr in verticalLasers)
                    {
                        float dist = Mathf.Abs(player.transform.position.x - lsr.transform.position.x);
                        if (dist < closestDistance)
                        {
                            closestDistance = dist;
                            closestLaser = lsr;
                        }
                    }

                    closestLaser.activate = true;
                    yield return new WaitForSeconds(laserIntervall * 2);
                }
                break;
        }



        // After the pause, the phase is checked; clearing the field lets Update start the next
        // attack.
        yield return new WaitForSeconds(timeBetweenAttacks);
        if (bossLife <= 2 && bossPhase == 1)
        {
            bossPhase = 2;
        }
        firstAttackCoroutine = null;
    }

    private void CheckButtons()
    {
        if (!invulnerable)
        {
            bool allButtonsPressed = true;
            foreach (IButton eachButton in buttons)
            {
                if (!eachButton.buttonPressed)
                {
                    allButtonsPressed = false;
                    break;
                }
            }

            if (allButtonsPressed)
            {
                // invulnerable is set right after, so presses that stay active on later frames are
                // not counted again.
                bossLife--;
                if (bossLife == 0)
                {
                    gameObject.SetActive(false);
                }
                Singleton<AudioManager>.Instance.collectible.Play();

                cooldownAfterDamageTakenCoroutine = StartCoroutine(CooldownAfterDamageTakenCoroutine());
                invulnerable = true;
            }
        }
    }

    /// <summary>
    /// Opens the button window for timeToPressButtons seconds, then closes it whether or not the
    /// boss was hit.
    /// </summary>
    private IEnumerator VulnerabilityTimeCoroutine()
    {
        foreach (GameObject g in buttonGOs)
        {
            g.GetComponent<BoxCollider2D>().enabled = true;
        }
        invulnerable = false;
        yield return new WaitForSeconds(timeToPressButtons);
        invulnerable = true;

        foreach (GameObject g in buttonGOs)
        {
            g.GetComponent<BoxCollider2D>().enabled = false;
        }
        vulnerabilityTimeCoroutine = null;
    }


    private void OnTriggerEnter2D(Collider2D col)
    {
        if (bossPhase == 1 || bossPhase == 2)
        {
            if (col.tag == "Player")
            {
                // A new window opens only when none is running and the 10 s post-hit cooldown has
                // ended.
                if (vulnerabilityTimeCoroutine == null && cooldownAfterDamageTakenCoroutine == null)
                {
                    vulnerabilityTimeCoroutine = StartCoroutine(VulnerabilityTimeCoroutine());
                    bigLaser.activate = true;
                }
            }
        }
    }

    private IEnumerator CooldownAfterDamageTakenCoroutine()
    {
        yield return new WaitForSeconds(10f);
        cooldownAfterDamageTakenCoroutine = null;
    }
}
