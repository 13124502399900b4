using UnityEngine;

/// <summary>
/// A turret's shot: flies along direction and is destroyed on the first solid collider that is not
/// the turret that fired it.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private float projectileSpeed;

    [Header("Stuff, that has to be public, don't change those")]
    public GameObject ignoreRangedEnemy;
    public Vector3 direction;

    void FixedUpdate()
    {
        transform.position += direction.normalized * projectileSpeed * Time.deltaTime;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.isTrigger && col.gameObject != ignoreRangedEnemy)
        {
            Destroy(gameObject);
        }
    }
}
