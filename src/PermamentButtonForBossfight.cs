/*
 * A latching pressure button: once the player has entered its trigger it stays pressed, and the
 * next Update starts the boss fight if it has not started yet.
 */
using UnityEngine;

public class PermamentButtonForBossfight : MonoBehaviour, IButton
{
    [Header("Stuff, that has to be public, don't change those")]

    bool playerStandingOnButton;

    private Bossfight bossfight;
    private bool buttonPressedPrivate;
    public bool buttonPressed { get { return buttonPressedPrivate; } set { buttonPressedPrivate = value; } }

    // Start is called before the first frame update
    void Start()
    {
        bossfight = FindObjectOfType<Bossfight>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            // No exit handler clears this flag, so leaving the button changes nothing.
            playerStandingOnButton = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (playerStandingOnButton && !buttonPressedPrivate)
        {
            buttonPressedPrivate = true;
            if (!bossfight.startBossfight)
            {
                bossfight.startBossfight = true;
            }
        }
    }

}
