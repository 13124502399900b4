/*
 * Opens the linked door on every frame while every IButton under this object reports pressed, and
 * closes it otherwise. If no door is assigned in the inspector, the first Door among the children
 * is used.
 */
using UnityEngine;

public class HandleButtons : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]

    [Header("Stuff, that has to be public, don't change those")]

    IButton[] ButtonScriptArray;
    [SerializeField] private Door relatedDoor;
    bool activateDoor;


    void Start()
    {
        ButtonScriptArray = gameObject.GetComponentsInChildren<IButton>();
        if (relatedDoor == null)
        {
            relatedDoor = gameObject.GetComponentInChildren<Door>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The loop stops at the first unpressed button. With no buttons it never runs, and
        // activateDoor keeps its last value, which is false at start.
        foreach(IButton ButtonScript in ButtonScriptArray)
        {
            if (!ButtonScript.buttonPressed)
            {                
                activateDoor = false;
                break;
            }
            activateDoor = true;
        }
        if (activateDoor)
        {
            relatedDoor.doorOpen = true;
        }
        else
        {
            relatedDoor.doorOpen = false;
        }
    }

}
