/*
 * Reports pressed only while the player stands on it. The trigger callbacks only track
 * playerStandingOnButton. Update copies that flag into buttonPressed when time runs at normal
 * speed, swapping the sprite and playing the sound on each change. An optional Rotate is linked in
 * Awake so that it turns only while the button is held.
 */
using UnityEngine;

public class PressureButton : MonoBehaviour, IIsFreezable, IButton
{
    [Header("Variables, that need to be set before launch")]

    public Sprite pressedSprite;

    public Sprite unpressedSprite;

    [SerializeField] private float timeFreezerRadiusForInspector;

    [SerializeField] private Rotate connectedRotate;

    [Header("Stuff that has to be public, don't change those")]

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
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            playerStandingOnButton = false;
        }
    }

    void Update()
    {
        // While frozen, the button keeps its old state. A change made in the meantime, such as
        // stepping off, takes effect on the first frame that timeStopFloat is back at 1.
        if(timeStopFloatPrivate == 1 && playerStandingOnButton != buttonPressedPrivate)
        {
            buttonPressedPrivate = playerStandingOnButton;
            if (buttonPressedPrivate)
            {
                OnActivateButton();
            }
            else
            {
                OnDeactivateButton();
            }
        }       
    }
    void OnActivateButton()
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = pressedSprite;
        Singleton<AudioManager>.Instance.pressurePlate.Play();
    }

    /// <summary>
    /// Release plays the same sound as press.
    /// </summary>
    void OnDeactivateButton()
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = unpressedSprite;
        Singleton<AudioManager>.Instance.pressurePlate.Play();
    }
}
