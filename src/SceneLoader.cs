/*
 * Loads the listed scenes that are not yet open, one at a time and additively. Each load fires
 * sceneLoaded, whose handler starts the next step after a half-second wait; once the queue is
 * empty, the named scene becomes active and the handler is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {
	public string activeScene;
	public string[] sceneNames;
    List<string> sceneQueue;
	// Start is called before the first frame update
	void Start() {
		sceneQueue = new List<string>();
		foreach (string name in sceneNames) {
			bool loaded = false;
			for (int i = 0; i < SceneManager.sceneCount; i++) {
				if (SceneManager.GetSceneAt(i).name == name) {
					loaded = true;
				}
			}
			if (!loaded) {
				sceneQueue.Add(name);
			}
		}
		SceneManager.sceneLoaded += OnLoadScene;
		StartCoroutine(LoadNextScene());
	}
	private IEnumerator LoadNextScene() {
		if (sceneQueue.Count > 0) {
			yield return new WaitForSeconds(0.5f);
			// Checked again because another step may have emptied the queue during the wait.
			if (sceneQueue.Count > 0) {
				SceneManager.LoadScene(sceneQueue[0], LoadSceneMode.Additive);
				sceneQueue.RemoveAt(0);
			}
		} else {
            if (!string.IsNullOrEmpty(activeScene)) {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeScene));
            }
            SceneManager.sceneLoaded -= OnLoadScene;
            yield break;
		}
	}
	void OnLoadScene(Scene scene, LoadSceneMode loadMode) {
		StartCoroutine(LoadNextScene());
	}
}
