using UnityEngine;

/// <summary>
/// Lets an animation event start the camera shatter effect.
/// </summary>
public class ShatterInAnim : MonoBehaviour
{
    CameraShatter cameraShatter;
    // Start is called before the first frame update
    void Start()
    {
        cameraShatter = GameObject.FindWithTag("MainCamera").GetComponent<CameraShatter>();
    }

    public void Shatter()
    {
        cameraShatter.shatterNow = true;
    }
}
