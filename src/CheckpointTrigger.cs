/*
 * When the player enters, makes this object the current checkpoint and shows a speech bubble with
 * content at the position of its first child. The bubble is hidden again on exit. Entering the
 * checkpoint that is already current skips both steps.
 */
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour
{
    public SpeechBubbles speechBubbles;

    public GameObject targetPos;

    public string content;

    void Start()
    {
        speechBubbles = GameObject.FindWithTag("GameMenuManager").GetComponent<SpeechBubbles>();
        targetPos = gameObject.transform.GetChild(0).gameObject;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && Singleton<GameManager>.Instance.currentCheckpoint != gameObject)
        {
            speechBubbles.SpeechBubble(targetPos.transform.position, content, false, 0);            
            Singleton<GameManager>.Instance.SetCheckpoint(gameObject);
        }

    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && speechBubbles.bubbleActive)
        {
            speechBubbles.DisableSpeechBubble();
        }
    }
}
