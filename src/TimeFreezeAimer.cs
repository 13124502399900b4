/*
 * Collects freezable objects, other than the player, that enter a trigger circle moved onto the
 * player each frame, and finds the nearest of them. TimeFreezeTarget reads the list and nearest
 * object, and this class writes that target's highlight on the first entry and when the
 * highlighted object leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeFreezeAimer : MonoBehaviour {
    [Header("Variables need to be set before Launch")]
    [SerializeField]
    float radius;
    [Header("Stuff, that has to be public, don't change those")]
    TimeFreezeTarget timeFreezeTarget;
    public GameObject nearestObject;
    public List<GameObject> unsortedObjects = new List<GameObject>();
    GameObject player;

	void Start () {
        timeFreezeTarget = GameObject.Find("TimeFreezeTarget").GetComponent<TimeFreezeTarget>();
        unsortedObjects.Clear();
        // The inspector radius sizes the collider only here, at start.
        GetComponent<CircleCollider2D>().radius = radius;
        player = GameObject.FindWithTag("Player");
    }
	
	void Update () {
        transform.position = player.transform.position;
        if (unsortedObjects.Count > 0) {
            Sort();
        }
        else {
            nearestObject = null;
        }
    }

    void OnTriggerEnter2D (Collider2D col) {
        if (col.GetComponent<IIsFreezable>() != null && col.gameObject.tag != "Player") {
            if (!unsortedObjects.Contains(col.gameObject)) {
                unsortedObjects.Add(col.gameObject);
            }
            // Only the object that fills an empty list is highlighted at once; later arrivals wait
            // for cycling or for the highlight to leave.
            if (unsortedObjects.Count == 1) {
                timeFreezeTarget.highlightedObject = col.gameObject;
            }
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (col.GetComponent<IIsFreezable>() != null) {
            unsortedObjects.Remove(col.gameObject);
            // Re-sorting after removal lets the branch below pick the nearest of the remaining
            // objects.
            Sort();
            if (col.gameObject == timeFreezeTarget.highlightedObject) {
                if (unsortedObjects.Count > 0) {
                    timeFreezeTarget.highlightedObject = nearestObject;
                }
                else {
                    timeFreezeTarget.highlightedObject = null;
                }
                // Losing the highlighted object sends the freezer back to following the player.
                timeFreezeTarget.followPlayerMode = true;
            }    
        }
    }
    void Sort() {
        // Picks the element with no strictly closer element without reordering the list; on equal
        // distances the later index wins, e.g. two objects both 2 units away leave the second as
        // nearest.
        for (int i = 0; i <= unsortedObjects.Count - 1; i++) {
            float value = (unsortedObjects[i].transform.position - transform.position).magnitude;
            int counter = 0;
            foreach (GameObject gameobject in unsortedObjects) {
                if (gameobject != unsortedObjects[i]) {
                    if (value > (gameobject.transform.position - transform.position).magnitude) {
                        counter++;
                    }       
                }
            }
            if (counter == 0) {
                nearestObject = unsortedObjects[i];
            }
        }
    }
}
