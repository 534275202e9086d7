/*
 * Loads sceneGame in the background and holds activation until loading is done and at least
 * minTimeBeforeSceneActivation seconds have passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingDots : MonoBehaviour {
    [SerializeField]
    private float minTimeBeforeSceneActivation = 1;
    
    private void Start() {
        StartCoroutine(LoadAsyncWithMinimumTime());
    }
    
    private System.Collections.IEnumerator LoadAsyncWithMinimumTime() {
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("sceneGame");
        asyncLoad.allowSceneActivation = false;
        
        float timeSpent = 0f;
        // With activation held, progress stops at 0.9. Unscaled time keeps the wait running when
        // timeScale is 0.
        while (asyncLoad.progress < 0.9f || timeSpent < this.minTimeBeforeSceneActivation) {
            timeSpent += Time.unscaledDeltaTime;
            yield return null;
        }

        asyncLoad.allowSceneActivation = true;
    }
}
