using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: shatterNow for a short time, longShatterNow for a long one. Each
/// flag is taken back once the shake starts.
/// </summary>
public class CameraShatter : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float shatterTime;
    [SerializeField] private float longShatterTime;
    [SerializeField] private float shatterStrength;

    [Header("Stuff, that has to be public, don't change those")]
    public bool shatterNow;
    public bool longShatterNow;

    void Update()
    {
        if (shatterNow)
        {
            shatterNow = false;
            StartCoroutine(ShatterCoroutine(shatterTime));
        }
        if (longShatterNow)
        {
            longShatterNow = false;
            StartCoroutine(ShatterCoroutine(longShatterTime));
        }
    }

    IEnumerator ShatterCoroutine(float shatterDuration)
    {
        float timeLeft = shatterDuration;
        while (timeLeft > 0)
        {
            // Each frame's offset is taken back on the next, so the camera shakes around where it is.
            Vector3 offset = new Vector3(Random.Range(-shatterStrength, shatterStrength), Random.Range(-shatterStrength, shatterStrength), 0);
            transform.position += offset;
            yield return null;
            transform.position -= offset;
            timeLeft -= Time.deltaTime;
        }
    }
}
