/*
 * Shows a stun timer by shrinking the object's width from 0.5 to 0 over the stun time, then again
 * over 3 seconds in grey. When done it restores the color and clears scaleCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScaleStuntimeShowcase : MonoBehaviour
{
    Vector3 originalScale;
    Color originalColor;
    SpriteRenderer ownSpriteRenderer;
    public Coroutine scaleCoroutine;
    // Start is called before the first frame update
    void Start()
    {
        originalScale = new Vector3(0.5f, 1, 1);
        ownSpriteRenderer = GetComponent<SpriteRenderer>();
        originalColor = ownSpriteRenderer.color;
    }

    public IEnumerator ScaleCoroutine(float stunTime)
    {
        transform.localScale = originalScale;
        float timeLeft = stunTime;
        while(timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            // Width is 0.5 × timeLeft / stunTime; for example, with stunTime 2, after 1 s it is
            // 0.25.
            transform.localScale = new Vector3(originalScale.x * timeLeft / stunTime, originalScale.y, originalScale.z);
            yield return null;
        }
        // The last step can take timeLeft below zero, so the full width is set again before the
        // grey phase.
        transform.localScale = originalScale;
        timeLeft = 3;
        ownSpriteRenderer.color = Color.grey;
        while (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            transform.localScale = new Vector3(originalScale.x * timeLeft / 3, originalScale.y, originalScale.z);
            yield return null;
        }
        ownSpriteRenderer.color = originalColor;
        scaleCoroutine = null;
    }
}
