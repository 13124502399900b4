/*
 * A button that latches. Once the player has stepped on it while time runs at normal speed,
 * buttonPressed becomes true, and nothing in this class sets it back to false. Awake links it to
 * an optional Rotate, and that rotator then turns only while this button reports pressed.
 */
using UnityEngine;


public class PermamentButton : MonoBehaviour,IIsFreezable,IButton
{
    [Header("Variables, that need to be set before launch")]

    public Sprite pressedSprite;

    [SerializeField] private Rotate connectedRotate;

    [SerializeField] private float timeFreezerRadiusForInspector;


    [Header("Stuff, that has to be public, don't change those")]

    private bool playerStandingOnButton;
    private bool buttonPressedPrivate;

    public bool buttonPressed { get { return buttonPressedPrivate; } set { buttonPressedPrivate = value; } }

    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }

    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    void Awake()
    {
        if (connectedRotate != null)
        {
            connectedRotate.connectedButton = this;
            connectedRotate.buttonMode = true;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            playerStandingOnButton = true;
            // The pressed sprite appears at once, even while frozen. The sound plays only while
            // the latch is not yet set.
            gameObject.GetComponent<SpriteRenderer>().sprite = pressedSprite;
            if (!buttonPressed)
            {
                Singleton<AudioManager>.Instance.pressurePlate.Play();
            }
            
        }
    }

    void Update()
    {
        // While timeStopFloat is not 1, the press waits. playerStandingOnButton stays set, so the
        // latch closes on the first normal-speed frame.
        if (timeStopFloatPrivate == 1 && playerStandingOnButton && !buttonPressedPrivate)
        {
            buttonPressedPrivate = true;
        }
    }
}
