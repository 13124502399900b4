/*
 * Holds only the IIsFreezable values for a gravity field: a freezer radius set in the inspector
 * and a time scale that starts at 1.
 */
using UnityEngine;

public class GravityField : MonoBehaviour,IIsFreezable
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float timeFreezerRadiusForInspector;

    public float timeStopFloat { get { return timeStopFloatPrivate; } set { timeStopFloatPrivate = value; } }

    public float timeFreezerRadius { get { return timeFreezerRadiusForInspector; } set { timeFreezerRadiusForInspector = value; } }

    private float timeStopFloatPrivate = 1;
}
