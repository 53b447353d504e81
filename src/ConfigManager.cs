/*
 * Picks the text language from the system language, lets a subscriber replace it, then hands each
 * table class the text of its config asset. Initialize does its work once per run; every table
 * also calls it before parsing, so loading can start from either side.
 */
using System;
using UnityEngine;

public static class ConfigManager {
	public static event Func<string, string> onLanguageConvert;
	public static string language;
	static bool sInitialized;

	public static void Initialize(){
		if (sInitialized) return;
		sInitialized = true;
		switch (Application.systemLanguage) {
		case SystemLanguage.ChineseSimplified:
		case SystemLanguage.Chinese:
			language = "chinese";
			break;
		case SystemLanguage.ChineseTraditional:
			language = "chinesetraditional";
			break;
		default:
			language = "english";
			break;
		}
		// Subscribers must be added before the first Initialize; a later one never sees the
		// language.
		if (onLanguageConvert != null) language = onLanguageConvert (language);
		Debug.Log ("ConfigManager: language " + language);

		WeaponTemplate.SetSerializeCsv (Load ("Weapon"));
		WeaponAttributeTemplate.SetSerializeCsv (Load ("WeaponAttribute"));
		WeaponMotionTemplate.SetSerializeCsv (Load ("WeaponMotion"));
		QualityTemplate.SetSerializeCsv (Load ("Quality"));
		SoundTemplate.SetSerializeCsv (Load ("Sound"));
		SigninTemplate.SetSerializeCsv (Load ("Signin"));
		// Only the message table is per language, read from Config/<language>/Message, e.g.
		// Config/english/Message.
		MessageTemplate.SetSerializeCsv (Load (language + "/Message"));
	}

	static string Load(string name){
		// Resources.Load returns null for a missing asset, so .text throws here.
		return Resources.Load<TextAsset> ("Config/" + name).text;
	}
}
