using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneManager : Singleton<LoadingSceneManager>
{
    public void StartNewScene(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }
}
