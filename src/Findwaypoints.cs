/*
 * At start, collects every transform under this object tagged "Waypoint", in hierarchy order. It
 * then hands the list to the first MovingPlatform found among the children.
 */
using System.Collections.Generic;
using UnityEngine;

public class Findwaypoints : MonoBehaviour
{

	
	private Transform[] findWaypoints;

	public List<Transform> waypoints;

	void Start () 
	{
		findWaypoints = gameObject.GetComponentsInChildren<Transform>();
		
		for (int i=0; i < findWaypoints.Length; i++)
		{
			if (findWaypoints[i].gameObject.tag == "Waypoint")
			{
				waypoints.Add(findWaypoints[i]);				
			}
		}

		gameObject.GetComponentInChildren<MovingPlatform>().waypoints = waypoints;
	}

	


}
