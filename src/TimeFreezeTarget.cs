/*
 * Puts a highlight sprite on the object chosen for freezing and decides what the TimeFreezer flies
 * toward. Each frame it first hands the freezer its follow target, then reads the switch and mode
 * buttons, then moves the highlight, so button presses reach the freezer on the next frame. The
 * candidate list and nearest object come from TimeFreezeAimer.
 */
using UnityEngine;

public class TimeFreezeTarget : MonoBehaviour {

    [Header("Variables need to be set before Launch")]

    [Header("Stuff, that has to be public, don't change those")]
    public GameObject highlightedObject;
    SpriteRenderer ownSpriteRenderer;
    TimeFreezeAimer timeFreezeAimer;
    GameObject player;
    TimeFreezer timeFreezer;
    /// <summary>
    /// True sends the freezer to the player, false to highlightedObject; the aimer and TimeFreezer
    /// can also force it back to true.
    /// </summary>
    public bool followPlayerMode = true;
    void Start() {
        ownSpriteRenderer = GetComponent<SpriteRenderer>();
        timeFreezeAimer = GameObject.Find("TimeFreezeAimer").GetComponent<TimeFreezeAimer>();
        player = GameObject.FindWithTag("Player");
        timeFreezer = GameObject.FindWithTag("RangedWeapon").GetComponent<TimeFreezer>();
    }
    void Update() {
        SetFollowingObject();
        GetInput();
        Highlight();
    }

    void Highlight() {
        if (timeFreezeAimer.unsortedObjects.Count > 0) {
            if (!ownSpriteRenderer.enabled) {
                ownSpriteRenderer.enabled = true;
            }
            // An empty highlight takes the aimer's nearest candidate before the sprite moves onto
            // it.
            if (highlightedObject == null) {
                highlightedObject = timeFreezeAimer.nearestObject;
            }
            transform.position = highlightedObject.transform.position;
        }
        else {
            if (ownSpriteRenderer.enabled) {
                ownSpriteRenderer.enabled = false;
            }
        }
    }

    void GetInput() {
        if (Input.GetButtonDown("SwitchHighlight") && timeFreezeAimer.unsortedObjects.Count > 0) {
            // Advances to the element after the current highlight, wrapping past the end: with [A,
            // B, C] and C highlighted, index 3 wraps to 0 and A is chosen; a highlight not in the
            // list also gives index 0.
            int currentElement = 0;
            for (int i = 0; i < timeFreezeAimer.unsortedObjects.Count; i++) {                
                if (timeFreezeAimer.unsortedObjects[i] == highlightedObject) {
                    currentElement = i + 1;
                }                
            }
            if (currentElement > timeFreezeAimer.unsortedObjects.Count - 1) {
                currentElement = 0;
            }
            if (highlightedObject == timeFreezeAimer.unsortedObjects[currentElement] && timeFreezeAimer.unsortedObjects.Count > 1) {
                currentElement++;
            }
            highlightedObject = timeFreezeAimer.unsortedObjects[currentElement];
        }
        if (Input.GetButtonDown("FollowPlayerMode")) {
            // Leaving follow-player mode needs more than 1 unit of energy, while returning is
            // always allowed; with no candidates it snaps back to true.
            if (GameManager.Instance.currentTimestopEnergy > 1f || !followPlayerMode) {
                followPlayerMode = !followPlayerMode;
                if (timeFreezeAimer.unsortedObjects.Count == 0) {
                    followPlayerMode = true;
                }
            }
        }
        if(GameManager.Instance.currentTimestopEnergy <= 0) {
            followPlayerMode = true;
        }
    }

    void SetFollowingObject() {
        if (followPlayerMode) {
            timeFreezer.followingObject = player;
        }
        else if (timeFreezeAimer.unsortedObjects.Count == 0) {            
                timeFreezer.followingObject = player;
                followPlayerMode = true;
        }
        else {
                timeFreezer.followingObject = highlightedObject;          
        }
    }
}
