/*
 * A trigger zone that sets triggered on the SmashingBoulder under the same parent while the player
 * stays inside, unless the boulder is still returning.
 */
using UnityEngine;

public class SmashingBoulderTargetScript : MonoBehaviour
{
    private SmashingBoulder smashingBoulder;

	// Use this for initialization
	void Start ()
	{
        smashingBoulder = gameObject.transform.parent.GetComponentInChildren<SmashingBoulder>();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && !smashingBoulder.overriding)
        {
            smashingBoulder.triggered = true; 
        }
    }
}
