// The start: Unity's part and no more. Builds the first scene (the splash and the app object), runs frames at 60 a
// second until the start scene is active or the app quits, then the app loses focus. Usage: Host CHANNEL [APPTAG]
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	static void Main(string[] args)
	{
		GameObject go = Start(args);
		Debug.Log("Host: needRealNameVerified " + GameManager.needRealNameVerified + ", ArabicFixer.needFix " + ArabicSupport.ArabicFixer.needFix);
		string shown = null;
		for (int frame = 0; frame < 60 * 60 && !Application.isQuitting && SceneManager.GetActiveScene().name != GameApplication.StartupScene; frame++)
		{
			EngineLoop.Frame(1f / 60f);
			string splash = Describe(GameObject.Find("SplashNode"));
			if (splash != shown && splash != null) Debug.Log("Host: splash shows " + splash);
			shown = splash;
		}
		if (Application.isQuitting) return;
		Debug.Log("Host: " + SceneManager.GetActiveScene().name + " is active; the app loses focus");
		EngineLoop.SendMessage(go, "OnApplicationFocus", false);
	}

	public static GameObject Start(params string[] args)
	{
		Object.Instantiate(Resources.Load<GameObject>("SplashNode")).name = "SplashNode";
		var go = new GameObject("GameApplication");
		go.SetActive(false);
		var app = go.AddComponent<GameApplication>();
		app.channel = (YHApplication.Channel)Enum.Parse(typeof(YHApplication.Channel), args.Length > 0 ? args[0] : "android_xiaomi");
		app.appTag = args.Length > 1 ? args[1] : string.Empty;
		go.SetActive(true);
		return go;
	}

	static string Describe(GameObject splash)
	{
		if (!splash) return null;
		string text = string.Empty;
		foreach (Image logo in splash.GetComponentsInChildren<Image>())
			text += logo.name + " at " + ((RectTransform)logo.transform).anchoredPosition + ", ";
		float logos = splash.GetComponentInChildren<CanvasGroup>().alpha, tips = splash.GetComponentInChildren<Text>().color.a;
		return text + "logos " + Visibility(logos) + ", health tips " + Visibility(tips);
	}

	static string Visibility(float alpha) => alpha >= 1f ? "visible" : alpha <= 0f ? "hidden" : "fading";
}
