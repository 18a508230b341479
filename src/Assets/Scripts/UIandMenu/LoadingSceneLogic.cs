/*
 * Starts loading SceneToLoad with activation held back and switches to it no sooner than
 * timeToLoad seconds later; while activation is held, Unity stops progress at 0.9 and never
 * reports isDone, hence the break.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingSceneLogic : MonoBehaviour
{
    public string SceneToLoad = "Town";

    public float timeToLoad = 3f;
    IEnumerator Start()
    {
        float time = Time.realtimeSinceStartup;
        AsyncOperation async = SceneManager.LoadSceneAsync(SceneToLoad);
        async.allowSceneActivation = false;

        while (!async.isDone )
        {
            if (async.progress >= 0.9f)
                break;

            yield return null;
        }

        float loadingTime = Time.realtimeSinceStartup - time;
        Debug.Log("loadingTime " + loadingTime);

        // A load that took 1.2 s with timeToLoad 3 waits 1.8 s more; a load longer than timeToLoad
        // waits 0.
        yield return new WaitForSeconds(Mathf.Max(0f, timeToLoad - loadingTime));

        loadingTime = Time.realtimeSinceStartup - time;
        Debug.Log("loadingTime " + loadingTime);

        async.allowSceneActivation = true;
        yield return null;
    }
}
