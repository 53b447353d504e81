/*
 * Weapon attributes parsed lazily from CSV text ConfigManager supplies: rows end with %-%\n,
 * fields split on %^% into key, attack distance, model scale, attack interval and attack count.
 * SetSerializeCsv stores the text and marks it unparsed; the next lookup parses it into one shared
 * dictionary. Tem matches colon-joined keys exactly, while Lis returns all entries under a key
 * prefix.
 */
using System;
using System.Collections.Generic;

public class WeaponAttributeTemplate {
	public string key;
	public float attackDistance;
	public float modelScale;
	public float attackInterval;
	public int attackTimes;

	#region 数据表
	static protected Dictionary <string, WeaponAttributeTemplate> msData = new Dictionary<string, WeaponAttributeTemplate>();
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
			// Each row needs five fields, and a repeated key makes Add throw.
			string[] data = dataL[i].Split(new string[]{"%^%"}, StringSplitOptions.None);
			WeaponAttributeTemplate template = new WeaponAttributeTemplate();
			template.key = data[0];
			// A number that fails to parse leaves 0 rather than stopping the load.
			float.TryParse(data[1], out template.attackDistance);
			float.TryParse(data[2], out template.modelScale);
			float.TryParse(data[3], out template.attackInterval);
			int.TryParse(data[4], out template.attackTimes);
			msData.Add(template.key, template);
		}
	}

	static public List<WeaponAttributeTemplate> Lis(params object[] keys) {
		Serialize();
		string keyTem = string.Empty;
		// Keys ["gun", 3] give the prefix "gun:3:", matching "gun:3" but not "gun:30"; with no
		// keys every entry matches.
		for (int n = 0; n < keys.Length; n++) { keyTem = keyTem + keys[n].ToString() + ":"; }

		List <WeaponAttributeTemplate> rstData = new List<WeaponAttributeTemplate>();
		foreach (var item in msData) { if ((item.Key + ":").StartsWith(keyTem)) { rstData.Add(item.Value); } }
		return rstData;
	}

	static public Dictionary <string, WeaponAttributeTemplate> Dic() {
		Serialize();
		// Returns the shared dictionary, not a copy, so changes reach every later lookup.
		return msData;
	}

	static public WeaponAttributeTemplate Tem(params object[] keys) {
		Serialize();
		// At least one key is needed; ["gun", 3] looks up "gun:3", and a missing key gives null.
		string keyTem = keys[0].ToString();
		if (keys.Length > 1) {
			for(int i = 1; i < keys.Length; i++) {
				keyTem = keyTem + ":" + keys[i].ToString();
			}
		}

		WeaponAttributeTemplate rstData;
		if (msData.TryGetValue(keyTem, out rstData)) { return rstData; }
		return null;
	}
	#endregion
}
