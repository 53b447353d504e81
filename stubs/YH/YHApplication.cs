// Stand-in for the maker's YH framework application (YHApplication, YHApplicationImp): device and services log what they are asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class YHApplication : MonoBehaviour {
	public enum Channel { ios_appstore, ios_inland, ios_jrtt, android_googleplay, android_huawei, android_topon, android_vivo, android_oppo, android_xiaomi, android_csj, android_jrtt, android_middleeast }
	public enum TapticImpactType { Light, Medium, Heavy }
	public enum AntiAddictionPolicy { Unknown, Guest, Adult, NotAdult }
	public class RealNameVerifiedModel { public bool isRealNameVerified; }
	public class AntiAddictionResultModel { public AntiAddictionPolicy antiAddictionPolicy; }
}

public class YHApplicationImp : YHApplication {
	public Channel channel;
	public string appTag;
	public Dictionary<string, string> remoteParams;
	public List<(string text, TimeSpan delay)> localNotifications = new List<(string, TimeSpan)>();
	public event Action onGetRemoteParamsCompleted;
	public event Action<RealNameVerifiedModel> onRealNameVerifiedInfoGetted;
	public event Action<AntiAddictionResultModel> onAntiAddictionNotified;

	public virtual string[] fingerprintMD5 => null;

	protected virtual void Awake() {
		DontDestroyOnLoad(gameObject);
		string[] md5 = fingerprintMD5;
		if (md5 == null) return;
		string signature = ReadPackageSignature();
		if (signature == null || Array.IndexOf(md5, signature) < 0) {
			Debug.LogError("[YH] signature check failed: package signature " + (signature ?? "missing") + " is not in the fingerprint list");
			Application.Quit();
		}
	}

	// No signed package is installed on this machine, so there is no signature to read.
	string ReadPackageSignature() => null;

	public void Login() {
		Debug.Log("[YH] guest sign-in");
		Invoke("ReadRemoteParams", 0.1f);
	}

	void ReadRemoteParams() {
		remoteParams = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "RemoteParams.json")));
		Debug.Log("[YH] remote params: " + string.Join(", ", remoteParams));
		onGetRemoteParamsCompleted?.Invoke();
	}

	public void RegisterLocalNotification() => Debug.Log("[YH] local notifications registered");

	public void ClearAllLocalNotifications() {
		localNotifications.Clear();
		Debug.Log("[YH] local notifications cleared");
	}

	public void AddCommonLocalNotifications(string nextDay, string thirdDay, string fourthDay) {
		string[] texts = { nextDay, thirdDay, fourthDay };
		for (int i = 0; i < 3; i++) {
			localNotifications.Add((texts[i], TimeSpan.FromDays(i + 1)));
			Debug.Log("[YH] local notification in " + (i + 1) + " day(s): " + texts[i]);
		}
	}

	public void RegisterAntiAddictionService() => Debug.Log("[YH] anti-addiction service registered");

	public void GetRealNameVerifiedInfo() {
		Debug.Log("[YH] real-name info: not verified");
		onRealNameVerifiedInfoGetted?.Invoke(new RealNameVerifiedModel { isRealNameVerified = false });
	}

	// Only a test calls this: the anti-addiction service has no other source of notices here.
	public void NotifyAntiAddiction(AntiAddictionPolicy policy) {
		Debug.Log("[YH] anti-addiction notice: " + policy);
		onAntiAddictionNotified?.Invoke(new AntiAddictionResultModel { antiAddictionPolicy = policy });
	}

	public void TapticImpact(TapticImpactType type) => Debug.Log("[YH] taptic impact " + type);

	public void ShowBanner() => Debug.Log("[YH] banner shown");

	public void ShowRewardVideo(string tag, Action<bool> onFinished) {
		Debug.Log("[YH] reward video " + tag + ": watched");
		onFinished?.Invoke(true);
	}

	public void ShowInterstitial(string tag) => Debug.Log("[YH] interstitial " + tag);
}
