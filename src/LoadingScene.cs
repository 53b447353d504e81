/*
 * Switches scenes by loading the loading scene first and then the target asynchronously, on a
 * coroutine run by TaskManager.Instance, which must already exist.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LoadingScene {
	public static void GotoScene(string scene, string loadingScene){
		TaskManager.Instance.StartCoroutine (Load (scene, loadingScene));
	}

	static IEnumerator Load(string scene, string loadingScene){
		Debug.Log ("LoadingScene: load " + loadingScene);
		SceneManager.LoadScene (loadingScene);
		// Waits a frame so the loading scene is in place before the async load starts.
		yield return null;
		Debug.Log ("LoadingScene: load " + scene);
		yield return SceneManager.LoadSceneAsync (scene);
		Debug.Log ("LoadingScene: " + scene + " loaded");
	}
}
