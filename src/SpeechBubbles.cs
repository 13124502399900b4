using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one speech bubble with a text at a position in the level.
/// </summary>
public class SpeechBubbles : MonoBehaviour
{
    [Header("Variables, that need to be set before launch")]
    [SerializeField] private GameObject speechBubble;

    [Header("Stuff, that has to be public, don't change those")]
    public bool bubbleActive;

    private Coroutine hideCoroutine;

    public void SpeechBubble(Vector3 position, string content, bool hideAfterTime, int secondsShown)
    {
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }
        speechBubble.SetActive(true);
        speechBubble.transform.position = position;
        speechBubble.GetComponentInChildren<Text>().text = content;
        bubbleActive = true;
        if (hideAfterTime)
        {
            hideCoroutine = StartCoroutine(HideCoroutine(secondsShown));
        }
    }

    public void DisableSpeechBubble()
    {
        speechBubble.SetActive(false);
        bubbleActive = false;
    }

    IEnumerator HideCoroutine(int secondsShown)
    {
        yield return new WaitForSeconds(secondsShown);
        hideCoroutine = null;
        DisableSpeechBubble();
    }
}
