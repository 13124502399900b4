/*
 * Each frame, places and turns a pointer beside the player so it shows the left stick's direction,
 * or the player's facing when the stick is at rest.
 */
using UnityEngine;

public class IndicatorScript : MonoBehaviour {
    GameObject player;
    CharacterMove playerMovementScript;
    bool facingRight;
    public Vector3 controlStickInput;
    public float indicatorAngle;
    void Awake() {
        player = GameObject.FindGameObjectWithTag("Player");
        playerMovementScript = player.GetComponent<CharacterMove>();
    }
    void Update() {
        SetAngleAndPosition();
        
    }
    void SetAngleAndPosition() {
        facingRight = playerMovementScript.facingRight;
        // Normalizing keeps the pointer at a fixed 1/1.5 ≈ 0.67 units from the player, whatever
        // the stick deflection.
        controlStickInput = new Vector3(GameManager.Instance.horizontalControlStickInputLeft, GameManager.Instance.verticalControlStickInputLeft, 0).normalized;
        if (controlStickInput == Vector3.zero) {
            if (facingRight) {
                controlStickInput = Vector2.right;
            }
            else {
                controlStickInput = Vector2.left;
            }
        }
            // Subtracting 90 turns the sprite's up axis toward the input: stick up gives atan2
            // 90°, so rotation 0; stick right gives -90°.
            indicatorAngle = Mathf.Atan2(controlStickInput.y, controlStickInput.x) * Mathf.Rad2Deg - 90;
            transform.position = player.transform.position  + controlStickInput / 1.5f;
            transform.rotation = Quaternion.AngleAxis(indicatorAngle, Vector3.forward);
        }
}
