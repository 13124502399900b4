/*
 * A button that stays pressed for pressedTime after the player steps on it. Update starts
 * ButtonPressTimeCoroutine when the player is on the button, time runs at normal speed and no
 * press is running. The coroutine sets buttonPressed and counts down with frame time scaled by
 * timeStopFloat. It then clears buttonPressed and restores the sprite. If the player is still
 * standing there, the next Update starts a new press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedButton : MonoBehaviour, IIsFreezable, IButton
{
    public Sprite pressedSprite;
    public Sprite unpressedSprite;

    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float pressedTime;

    [SerializeField] private Rotate connectedRotate;

    [SerializeField] private float timeFreezerRadiusForInspector;


    [Header("Stuff, that has to be public, don't change those")]

    private bool playerStandingOnButton;
    private Coroutine buttonPressTimeCoroutine;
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
            
            // The sprite changes on contact even while frozen, before the press itself begins.
            gameObject.GetComponent<SpriteRenderer>().sprite = pressedSprite;

        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            // Leaving does not end a running press; only the timer does.
            playerStandingOnButton = false;
        }
    }

    void Update()
    {
        if(timeStopFloatPrivate == 1 && playerStandingOnButton && buttonPressTimeCoroutine == null)
        {
            buttonPressTimeCoroutine = StartCoroutine(ButtonPressTimeCoroutine());
        }
        
    }

    IEnumerator ButtonPressTimeCoroutine()
    {
        buttonPressedPrivate = true;
        gameObject.GetComponent<SpriteRenderer>().sprite = pressedSprite;
        Singleton<AudioManager>.Instance.pressurePlate.Play();
        float timeLeft = pressedTime;
        while (timeLeft > 0)
        {
            // Frozen time pauses the countdown, so the button stays pressed for as long as it is
            // frozen.
            timeLeft -= Time.deltaTime * timeStopFloatPrivate;
            yield return null;
        }

        buttonPressedPrivate = false;
        buttonPressTimeCoroutine = null;
        gameObject.GetComponent<SpriteRenderer>().sprite = unpressedSprite;
    }
}
