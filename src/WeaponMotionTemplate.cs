/*
 * Weapon motion settings parsed lazily from CSV text ConfigManager supplies: rows end with %-%\n,
 * fields split on %^% into key, two mirror flags and an attack trigger delay. SetSerializeCsv
 * stores the text and marks it unparsed; the next lookup parses it into one shared dictionary. Tem
 * matches colon-joined keys exactly, while Lis returns entries under a key prefix.
 */
using System;
using System.Collections.Generic;

public class WeaponMotionTemplate {
	public string key;
	public bool mirror;
	public bool weaponMirror;
	public float attackTriggerDelay;

	#region 数据表
	static protected Dictionary <string, WeaponMotionTemplate> msData = new Dictionary<string, WeaponMotionTemplate>();
	static protected string sCSV = string.Empty;
	static protected bool sInitialized = false;

	static public void SetSerializeCsv(string csv) {
		sCSV = csv;
		sInitialized = false;
	}

	static protected void Serialize() {
		if (sInitialized) return;
		sInitialized = true;
		// Runs after the flag is set: if config has not loaded yet, this loads it, the parse uses
		// the new text, and the next lookup parses again.
		ConfigManager.Initialize();
		msData.Clear();

		string[] dataL = sCSV.Split(new string[]{"%-%\n"}, StringSplitOptions.None);
		for (int i = 0; i < dataL.Length; i++) {
			// Each row needs four fields, and a repeated key makes Add throw.
			string[] data = dataL[i].Split(new string[]{"%^%"}, StringSplitOptions.None);
			WeaponMotionTemplate template = new WeaponMotionTemplate();
			template.key = data[0];
			// The flags take True or False in any case; any field that fails to parse leaves false
			// or 0.
			bool.TryParse(data[1], out template.mirror);
			bool.TryParse(data[2], out template.weaponMirror);
			float.TryParse(data[3], out template.attackTriggerDelay);
			msData.Add(template.key, template);
		}
	}

	static public List<WeaponMotionTemplate> Lis(params object[] keys) {
		Serialize();
		string keyTem = string.Empty;
		// Keys ["swing", 1] give the prefix "swing:1:", matching "swing:1" but not "swing:10"; no
		// keys match all.
		for (int n = 0; n < keys.Length; n++) { keyTem = keyTem + keys[n].ToString() + ":"; }

		List <WeaponMotionTemplate> rstData = new List<WeaponMotionTemplate>();
		foreach (var item in msData) { if ((item.Key + ":").StartsWith(keyTem)) { rstData.Add(item.Value); } }
		return rstData;
	}

	static public Dictionary <string, WeaponMotionTemplate> Dic() {
		Serialize();
		// Returns the shared dictionary, not a copy.
		return msData;
	}

	static public WeaponMotionTemplate Tem(params object[] keys) {
		Serialize();
		// At least one key is needed; a missing key gives null.
		string keyTem = keys[0].ToString();
		if (keys.Length > 1) {
			for(int i = 1; i < keys.Length; i++) {
				keyTem = keyTem + ":" + keys[i].ToString();
			}
		}

		WeaponMotionTemplate rstData;
		if (msData.TryGetValue(keyTem, out rstData)) { return rstData; }
		return null;
	}
	#endregion
}
