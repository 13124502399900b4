using UnityEngine;

/// <summary>
/// Collects the Laser children and, only on the object named "VerticalBeams", passes them to the
/// boss fight.
/// </summary>
public class GatherLasers : MonoBehaviour
{
    private Laser[] adjustedLasers;
    private Bossfight bossfight;

    // Start is called before the first frame update
    void Start()
    {
        bossfight = FindObjectOfType<Bossfight>();
        adjustedLasers = gameObject.GetComponentsInChildren<Laser>();
        if(gameObject.name == "VerticalBeams")
        {
            bossfight.verticalLasers = adjustedLasers;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
