/*
 * Spins the object about Z, reversing direction every three seconds.
 */
using UnityEngine;
using System.Collections;

public class OwnRotation : MonoBehaviour {
    [SerializeField]
    float rotationSpeedMaximum;
    float rotationSpeed;

    void Start() {
        // The coroutine's first sign flip runs before this assignment, so spinning starts at the
        // positive maximum.
        StartCoroutine(ChangeRotation());
        rotationSpeed = rotationSpeedMaximum;
    }
    void Update() {
        transform.Rotate(new Vector3(0, 0, rotationSpeed * Time.deltaTime));
    }
    IEnumerator ChangeRotation() {
        rotationSpeed *= -1;
        yield return new WaitForSeconds(3);
        StartCoroutine(ChangeRotation());
    }
}
