/*
 * Static helpers shared across the game: startup of config and saved sign-in state, message
 * lookup, effect spawning, the national-day window and a daily sign-in. Init should run before the
 * sign-in members are read, since only it loads their saved values from PlayerPrefs; until then
 * the count is 0 and no date is stored.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GameManager {
	public enum eAdsTag {
		reward_continue,
		inter_continue_close,
		reward_newyear_continue,
		inter_newyear_end,
	}

	public static bool needRealNameVerified;

	public static void Init(){
		ConfigManager.Initialize ();
		signinTimes = PlayerPrefs.GetInt ("signinTimes", 0);
		sLastSigninDate = PlayerPrefs.GetString ("lastSigninDate", string.Empty);
	}

	public static string GetText(string text){
		// Text starting with @ is a message key: "@title" returns the text stored under key title;
		// a missing key gives null from Tem, so .text throws.
		return text.StartsWith ("@") ? MessageTemplate.Tem (text.Substring (1)).text : text;
	}

	public static Transform PlayEffect(string name, Transform parent){
		return Play ("Effects/" + name, parent, 0);
	}

	public static Transform PlayITOEffect(string name, Transform parent, float lifetime = 0){
		return Play ("Effects/ITO/" + name, parent, lifetime);
	}

	/// <summary>
	/// Every effect starts at its parent's origin; a lifetime of 0 or less sets no timed destroy.
	/// </summary>
	static Transform Play(string path, Transform parent, float lifetime){
		GameObject go = YHUtils.Instantiate (path, parent);
		go.transform.localPosition = Vector3.zero;
		if (lifetime > 0) Object.Destroy (go, lifetime);
		return go.transform;
	}

	/// <summary>
	/// Only world-space particle systems change: they simulate relative to the given transform from
	/// then on, so their particles follow it; local-space systems are left alone.
	/// </summary>
	public static void TranslateEffectSimulationWorldToCustom(Transform effect, Transform space){
		foreach (ParticleSystem ps in effect.GetComponentsInChildren<ParticleSystem> ()) {
			ParticleSystem.MainModule main = ps.main;
			if (main.simulationSpace == ParticleSystemSimulationSpace.World) {
				main.simulationSpace = ParticleSystemSimulationSpace.Custom;
				main.customSimulationSpace = space;
			}
		}
	}

	public static void ShowBanner(){
		GameApplication.Instance.ShowBanner ();
	}

	#region 国庆活动
	public static bool isInNationalDay {
		// True from 1 to 7 October by the local clock.
		get { DateTime now = DateTime.Now; return now.Month == 10 && now.Day <= 7; }
	}

	public static double remainingNationalDayTime {
		// Seconds until local midnight starting 8 October, or 0 outside the window; at 23:00 on 7
		// October it gives 3600.
		get { return isInNationalDay ? (new DateTime (DateTime.Now.Year, 10, 8) - DateTime.Now).TotalSeconds : 0; }
	}

	public static string nationalDayCountdownString {
		get {
			TimeSpan t = TimeSpan.FromSeconds (remainingNationalDayTime);
			// Hours do not wrap at 24: 2 days 3 hours 4 minutes 5 seconds shows as 51:04:05.
			return string.Format ("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
		}
	}
	#endregion

	#region 签到
	static string sLastSigninDate = string.Empty;
	public static event Action onSignin;
	public static int signinTimes { get; private set; }
	public static bool canSignin {
		// One sign-in per local calendar day, compared as yyyy-MM-dd text against the last stored
		// date.
		get { return sLastSigninDate != DateTime.Now.ToString ("yyyy-MM-dd"); }
	}

	public static void Signin(){
		// Sign-ins stop once the count reaches the number of rows in the sign-in table.
		if (!canSignin || signinTimes >= SigninTemplate.Dic ().Count) return;
		signinTimes++;
		sLastSigninDate = DateTime.Now.ToString ("yyyy-MM-dd");
		// Both values go to PlayerPrefs so the next Init restores them.
		PlayerPrefs.SetInt ("signinTimes", signinTimes);
		PlayerPrefs.SetString ("lastSigninDate", sLastSigninDate);
		if (onSignin != null) onSignin ();
	}
	#endregion
}
