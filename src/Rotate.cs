/*
 * Turns the object about z in steps of rotateByAngle, each eased over rotateTime.
 * currentRotationIndicator tracks the current step, counting from 1 to rotateCount and then
 * wrapping. A turn is requested by setting rotateNow. Update consumes the request and starts a
 * turn only if none is running, time is not frozen and, in button mode, the linked button is
 * pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rotate : MonoBehaviour, IIsFreezable
{
    [Header("Variables, that need to be set before launch")]

    [SerializeField] private int startRotationIndicator;    

    [SerializeField] private float rotateTime;

    [SerializeField] private float timeFreezerRadiusForInspector;


    [Header("Stuff, that has to be public, don't change those")]
    public float rotateByAngle;
    public int currentRotationIndicator;
    public int rotateCount;
    public bool rotateNow;

    private Coroutine smoothRotateCoroutine;
    public IButton connectedButton;
    public bool buttonMode;
    private bool buttonPressed = true;
    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }

    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    public void SetStartRotationIndicator()
    {
        // Indicator 1 is the unturned pose, and rotateByAngle must already be set, as
        // HandleRotators does before calling this. For example, startRotationIndicator 3 with
        // 90-degree steps starts the object turned by 180 degrees.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + ((startRotationIndicator - 1) * rotateByAngle));
        currentRotationIndicator = startRotationIndicator;
    }

    void Update()
    {
        if (buttonMode)
        {
            buttonPressed = connectedButton.buttonPressed;
        }
        if (rotateNow && buttonPressed)
        {
            // The request is dropped even when a turn is running or time is frozen, so requests
            // are not queued. While the button is up, the request is kept instead.
            rotateNow = false;
            if (smoothRotateCoroutine == null && timeStopFloatPrivate == 1)
            {
                smoothRotateCoroutine = StartCoroutine(SmoothRotateCoroutine());
            }
        }
    }

    private IEnumerator SmoothRotateCoroutine()
    {
        float timeLeft = rotateTime;
        float startRotation = transform.eulerAngles.z;
        // The indicator is incremented when the turn starts, so checks made during the turn
        // already see the new step.
        currentRotationIndicator++;
        

        while (timeLeft > 0)
        {
            // Frozen time halts the turn midway. The angle follows the fraction of rotateTime that
            // has elapsed.
            timeLeft -= Time.deltaTime * timeStopFloatPrivate;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, startRotation + (((rotateTime - timeLeft) / rotateTime) * rotateByAngle));
            yield return null;
        }
        // Snaps to the exact end angle, dropping the overshoot from the last frame.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, startRotation + (rotateByAngle));

        // With rotateCount 4, the indicator goes 1, 2, 3, 4 and then back to 1.
        if (currentRotationIndicator > rotateCount)
        {
            currentRotationIndicator = 1;
        }

        smoothRotateCoroutine = null;
    }
}
