/*
 * Fires an event and loads a scene once eventDuration seconds have passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadLevelOnClick : MonoBehaviour {
    public string levelToLoad;
    public UnityEngine.Events.UnityEvent afterEvent;
    public float eventDuration;

    public void Clicked() {
        print("Clicked...");
        StartCoroutine(QueueLoad());
    }

    private IEnumerator QueueLoad() {
        if (afterEvent != null) {
            afterEvent.Invoke();
        }

        // Lets the event's effects play before the scene changes.
        yield return new WaitForSeconds(eventDuration);
        SceneManager.LoadScene(levelToLoad);
    }

}
