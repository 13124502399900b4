/*
 * Moves the platform along a looping list of waypoints, at a speed scaled by timeStopFloat. It
 * carries the player along while the platform is the player's current ground. Every platform also
 * records its distance to the player on each physics step. Only the nearest platform sets the
 * volume of the shared moving-platform sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : MonoBehaviour, IIsFreezable
{
    [Header("Variables, that need to be set before launch")]
    public float platformMoveSpeed;

    [SerializeField] private float timeFreezerRadiusForInspector;

    [SerializeField] private float distanceForSound;
    public float distanceToPlayer;
    /// <summary>
    /// Filled at start with every MovingPlatform in the scene, this one included, for the
    /// nearest-platform check.
    /// </summary>
    public MovingPlatform[] allMovingPlatforms;
    
    [Header("Stuff, that has to be public, don't change those")]
    public List<Transform> waypoints;

    private int movingToWayPoint;
    private CharacterMove playerMovementScript;
    private GameObject player;    


    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }
    
    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;

    void Start ()
    {
        playerMovementScript = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMove>();
        player = GameObject.FindGameObjectWithTag("Player");
        allMovingPlatforms = FindObjectsOfType<MovingPlatform>();
	}
    void FixedUpdate()
    {
        // With no waypoints the platform stands still, but it still takes part in the sound check.
        if(waypoints.Count > 0)
        {
            MovePlatform(); 
        }
        distanceToPlayer = (player.transform.position - this.transform.position).magnitude;
        if (IsClosest())
        {
            Sound();
        }
    }

    void MovePlatform()
    {
        // Moves along the unit direction to the current waypoint, so the step size does not depend
        // on the distance left.
        transform.position -= ((transform.position - waypoints[movingToWayPoint].position).normalized) * Time.deltaTime * platformMoveSpeed * timeStopFloatPrivate;

        if (playerMovementScript.currentGround == gameObject)
        {
            // The player gets the same step, so they keep their place on the moving platform.
            player.transform.position -= ((transform.position - waypoints[movingToWayPoint].position).normalized) * Time.deltaTime * platformMoveSpeed * timeStopFloatPrivate;
        }

        // 0.05 is the arrival tolerance. Once inside it, the index advances and wraps from the
        // last waypoint back to 0.
        if ((transform.position - waypoints[movingToWayPoint].position).magnitude <= 0.05f &&  movingToWayPoint < waypoints.Count)
        {
            movingToWayPoint++;
            if(movingToWayPoint > waypoints.Count -1)
            {
                movingToWayPoint = 0;
            }
            
            
        }
    }

    void Sound()
    {
        if(distanceToPlayer < distanceForSound)
        {
            // Volume falls linearly with distance. With distanceForSound at 10 and the player 4
            // away, the volume is 0.6.
            Singleton<AudioManager>.Instance.movingPlatform.volume = 1 - (distanceToPlayer / distanceForSound);
        }
        else if(Singleton<AudioManager>.Instance.movingPlatform.isPlaying)
        {
            Singleton<AudioManager>.Instance.movingPlatform.volume = 0;
        }
    }

    bool IsClosest()
    {
        foreach (MovingPlatform platformScripts in allMovingPlatforms)
        {
            // A tie still counts as closest, so two platforms at the same distance both write the
            // same volume.
            if(platformScripts != this && platformScripts.distanceToPlayer < distanceToPlayer)
            {
                return false;
            }
        }        
        return true;
    }
}
