// Stand-in for the maker's YH framework 2D sound player (SampleSound2D).
using System.Collections.Generic;
using UnityEngine;

public static class SampleSound2D {
	public delegate void Key2Audio(string key, out string clipResName, out bool isLoop, out float delay, out float volume);
	public delegate void Key2AudioNoParam(string key, out string clipResName);
	public static Key2Audio OnKey2Audio;
	public static Key2AudioNoParam OnKey2AudioNoParam;
	static GameObject sRoot;
	static readonly Dictionary<string, AudioSource> sSources = new Dictionary<string, AudioSource>();

	public static AudioSource PlayEffect(string key) {
		OnKey2Audio(key, out string clip, out bool loop, out float delay, out float volume);
		if (!sRoot) {
			sRoot = new GameObject("SampleSound2D");
			sRoot.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(sRoot);
			sSources.Clear();
		}
		if (!sSources.TryGetValue(key, out AudioSource source) || !source)
			sSources[key] = source = sRoot.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>(clip);
		source.loop = loop;
		source.volume = volume;
		if (delay > 0) source.PlayDelayed(delay);
		else source.Play();
		return source;
	}

	public static AudioSource QueryEffect(string key) =>
		sSources.TryGetValue(key, out AudioSource source) && source && source.isPlaying ? source : null;

	public static void StopEffect(string key) {
		if (sSources.TryGetValue(key, out AudioSource source) && source) source.Stop();
	}
}
