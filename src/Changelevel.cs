/*
 * When the player enters this trigger, loads the scene at sceneToChangeToIndex through the
 * LoadingSceneManager singleton.
 */
using UnityEngine;

public class ChangeLevel : MonoBehaviour
{
    public int sceneToChangeToIndex;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Singleton<LoadingSceneManager>.Instance.StartNewScene(sceneToChangeToIndex);
        }
    }


}
