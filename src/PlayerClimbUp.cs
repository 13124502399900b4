using UnityEngine;

/// <summary>
/// No behaviour; an empty Start.
/// </summary>
public class PlayerClimbUp : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
}
