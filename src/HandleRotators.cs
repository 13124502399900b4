/*
 * Runs a rotation puzzle over all transforms under this object tagged "Rotator", and opens a door
 * once the puzzle is solved. Start gathers the Rotate scripts and splits a full turn evenly among
 * them. Two repeating timers then share one interval: one asks every rotator to turn, and the
 * other sums the rotators' indicators. When the sum equals the rotator count, the puzzle stops,
 * the door opens and any pending turn requests are cancelled.
 */
using System.Collections.Generic;
using UnityEngine;


public class HandleRotators : MonoBehaviour
{
    #region Variables
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private Door relatedDoor;
    [SerializeField] private float rotationIntervall;

    [Header("Stuff, that has to be public, don't change those")]
    private Transform[] findRotators;
    public List<Transform> rotators;
    public List<Rotate> rotateScripts;

    private bool puzzleActive = true;

    #endregion

    void Start ()
    {
        findRotators = gameObject.GetComponentsInChildren<Transform>();
        GetLists();
        InvokeRepeating("SetNewRotations", rotationIntervall, rotationIntervall);
        // The 1.75 offset puts each check 0.75 of an interval after a turn request. For an
        // interval of 2, requests fall at 2, 4 and 6 seconds and checks at 3.5, 5.5 and 7.5.
        InvokeRepeating("CompareRotations", rotationIntervall*1.75f, rotationIntervall);
    }

    #region Functions
    void GetLists()
    {
        for (int i = 0; i < findRotators.Length; i++)
        {
            if (findRotators[i].gameObject.tag == "Rotator")
            {
                rotators.Add(findRotators[i]);
                rotateScripts.Add(findRotators[i].GetComponent<Rotate>());
            }
        }
        foreach (Rotate rotateScript in rotateScripts)
        {
            // With 3 rotators each step is 120 degrees. The division is on integers, so 7 rotators
            // give 51.
            rotateScript.rotateByAngle = 360 / rotateScripts.Count;
            rotateScript.rotateCount = rotateScripts.Count;
            rotateScript.SetStartRotationIndicator();
        }
    }

    void SetNewRotations()
    {
        if(puzzleActive)
        {
            foreach (Rotate rotateScript in rotateScripts)
            {
                rotateScript.rotateNow = true;
            }
        }
        
    }

    void CompareRotations()
    {
        if (puzzleActive)
        {
            float internalCompareFloat = 0;
            foreach (Rotate rotateScript in rotateScripts)
            {
                internalCompareFloat += rotateScript.currentRotationIndicator;
            }
            // If every indicator is at least 1, the sum equals the count only when all of them are
            // 1. For example, 1 + 1 + 1 = 3 for three rotators.
            if ((int)internalCompareFloat == rotateScripts.Count)
            {
                puzzleActive = false;
                relatedDoor.doorOpen = true;
                foreach (Rotate rotateScript in rotateScripts)
                {
                    rotateScript.rotateNow = false;
                }
            }
        }
    }
    #endregion
}
