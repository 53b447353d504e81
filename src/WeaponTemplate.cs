/*
 * Builds an in-memory table of weapon definitions from a delimited text blob and answers lookups
 * against it. SetSerializeCsv stores the text and clears the loaded flag. The first Lis, Dic or
 * Tem call after that runs Serialize, which fills msData keyed by each record's first field. Later
 * calls reuse the table until new text is set. Linked quality, sound, motion and attribute entries
 * are resolved through their own Tem lookups while parsing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WeaponTemplate {
	public string key;
	public string name;
	public QualityTemplate quality;
	public List<QualityTemplate> qualityList = new List<QualityTemplate>();
	public bool activityGet;
	public int unlockLevel;
	public float iapDiscount;
	public int getIAPIndex;
	public int getGemPrice;
	public int getAdsTimes;
	public string prefabPath;
	public string icon;
	public SoundTemplate sound;
	public List<SoundTemplate> soundList = new List<SoundTemplate>();
	public WeaponMotionTemplate motion;
	public List<WeaponMotionTemplate> motionList = new List<WeaponMotionTemplate>();
	public WeaponType type;
	public bool attackMultipleTargets;
	public float attackBufferTime;
	public string attackEffect;
	public string hitEffect;
	public bool hitEffectToHead;
	public bool singleHand;
	public WeaponAttributeTemplate attribute;
	public List<WeaponAttributeTemplate> attributeList = new List<WeaponAttributeTemplate>();

	#region 数据表
	/// <summary>
	/// Shared by all lookups; filled only by Serialize and keyed by the record's key field.
	/// </summary>
	static protected Dictionary <string, WeaponTemplate> msData = new Dictionary<string, WeaponTemplate>();
	static protected string sCSV = string.Empty;
	static protected bool sInitialized = false;

	/// <summary>
	/// Parsing is deferred: this only marks the table stale, so the next lookup reparses.
	/// </summary>
	static public void SetSerializeCsv(string csv) {
		sCSV = csv;
		sInitialized = false;
	}

	static protected void Serialize() {
		if (sInitialized) return;
		// The flag is set before parsing, so if parsing throws, later calls do not try again.
		sInitialized = true;
		ConfigManager.Initialize();
		msData.Clear();

		// Records are split on "%-%\n" and fields on "%^%". Fields are read by fixed position 0 to
		// 20.
		string[] dataL = sCSV.Split(new string[]{"%-%\n"}, StringSplitOptions.None);
		for (int i = 0; i < dataL.Length; i++) {
			string[] data = dataL[i].Split(new string[]{"%^%"}, StringSplitOptions.None);
			WeaponTemplate template = new WeaponTemplate();
			template.key = data[0];
			template.name = data[1];
			// Comma lists skip empty items, so "a,,b" yields two entries. The first entry also
			// fills the single-valued field.
			string[] qualityL = data[2].Split(new char[]{','}); 
			for (int j = 0; j < qualityL.Length; j++) {
				if (qualityL[j] != string.Empty) { template.qualityList.Add(QualityTemplate.Tem(qualityL[j])); }
			}
			if(template.qualityList.Count > 0) { template.quality = template.qualityList[0]; }
			// On a failed TryParse the field is left at false, 0 or 0f.
			bool.TryParse(data[3], out template.activityGet);
			int.TryParse(data[4], out template.unlockLevel);
			float.TryParse(data[5], out template.iapDiscount);
			int.TryParse(data[6], out template.getIAPIndex);
			int.TryParse(data[7], out template.getGemPrice);
			int.TryParse(data[8], out template.getAdsTimes);
			template.prefabPath = data[9];
			template.icon = data[10];
			string[] soundL = data[11].Split(new char[]{','}); 
			for (int j = 0; j < soundL.Length; j++) {
				if (soundL[j] != string.Empty) { template.soundList.Add(SoundTemplate.Tem(soundL[j])); }
			}
			if(template.soundList.Count > 0) { template.sound = template.soundList[0]; }
			string[] motionL = data[12].Split(new char[]{','}); 
			for (int j = 0; j < motionL.Length; j++) {
				if (motionL[j] != string.Empty) { template.motionList.Add(WeaponMotionTemplate.Tem(motionL[j])); }
			}
			if(template.motionList.Count > 0) { template.motion = template.motionList[0]; }
			try {
				template.type = (WeaponType)System.Enum.Parse(typeof(WeaponType), data[13]);
			}
			catch {
				// Any unparseable or unknown type name falls back to WeaponType.None.
				template.type = WeaponType.None;
			}
			bool.TryParse(data[14], out template.attackMultipleTargets);
			float.TryParse(data[15], out template.attackBufferTime);
			template.attackEffect = data[16];
			template.hitEffect = data[17];
			bool.TryParse(data[18], out template.hitEffectToHead);
			bool.TryParse(data[19], out template.singleHand);
			string[] attributeL = data[20].Split(new char[]{','}); 
			for (int j = 0; j < attributeL.Length; j++) {
				if (attributeL[j] != string.Empty) { template.attributeList.Add(WeaponAttributeTemplate.Tem(attributeL[j])); }
			}
			if(template.attributeList.Count > 0) { template.attribute = template.attributeList[0]; }

			// Dictionary.Add throws on a repeated key.
			msData.Add(template.key, template);
		}
	}

	static public List<WeaponTemplate> Lis(params object[] keys) {
		Serialize();
		string keyTem = string.Empty;
		// Each key is followed by ":". With no keys the prefix is empty and every entry matches.
		for (int n = 0; n < keys.Length; n++) { keyTem = keyTem + keys[n].ToString() + ":"; }

		List <WeaponTemplate> rstData = new List<WeaponTemplate>();
		// A ":" is appended to the stored key so only whole segments match. For keys ("sword"),
		// "sword" and "sword:2" match but "swordX" does not.
		foreach (var item in msData) { if ((item.Key + ":").StartsWith(keyTem)) { rstData.Add(item.Value); } }
		return rstData;
	}

	static public Dictionary <string, WeaponTemplate> Dic() {
		Serialize();
		// Returns the live table, so changes made by the caller affect later lookups.
		return msData;
	}

	static public WeaponTemplate Tem(params object[] keys) {
		Serialize();
		// At least one key is required. ("sword", 2) becomes "sword:2".
		string keyTem = keys[0].ToString();
		if (keys.Length > 1) {
			for(int i = 1; i < keys.Length; i++) {
				keyTem = keyTem + ":" + keys[i].ToString();
			}
		}

		WeaponTemplate rstData;
		if (msData.TryGetValue(keyTem, out rstData)) { return rstData; }
		// A missing key gives null rather than an exception.
		return null;
	}
	#endregion
}
