using UnityEngine;

/// <summary>
/// An open door lets the player through: its solid collider and its sprite are off.
/// </summary>
public class Door : MonoBehaviour
{
    [Header("Stuff, that has to be public, don't change those")]
    public bool doorOpen;

    private BoxCollider2D ownCollider;
    private SpriteRenderer ownSpriteRenderer;

    void Start()
    {
        ownCollider = GetComponent<BoxCollider2D>();
        ownSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        ownCollider.enabled = !doorOpen;
        ownSpriteRenderer.enabled = !doorOpen;
    }
}
