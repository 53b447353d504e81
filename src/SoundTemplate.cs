/*
 * Sound settings parsed lazily from CSV text ConfigManager supplies: rows end with %-%\n, fields
 * split on %^% into key, clip path, loop flag, delay and volume. SetSerializeCsv stores the text
 * and marks it unparsed; the next lookup parses it into one shared dictionary. Tem matches
 * colon-joined keys exactly, while Lis returns all entries under a key prefix.
 */
using System;
using System.Collections.Generic;

public class SoundTemplate {
	public string key;
	public string ClipPath;
	public bool IsLoop;
	public float Delay;
	public float volume;

	#region 数据表
	static protected Dictionary <string, SoundTemplate> msData = new Dictionary<string, SoundTemplate>();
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
			SoundTemplate template = new SoundTemplate();
			template.key = data[0];
			template.ClipPath = data[1];
			// bool.TryParse takes True or False in any case; a field that fails to parse leaves
			// false or 0 rather than stopping the load.
			bool.TryParse(data[2], out template.IsLoop);
			float.TryParse(data[3], out template.Delay);
			float.TryParse(data[4], out template.volume);
			msData.Add(template.key, template);
		}
	}

	static public List<SoundTemplate> Lis(params object[] keys) {
		Serialize();
		string keyTem = string.Empty;
		// Keys ["hit", 2] give the prefix "hit:2:", matching "hit:2" but not "hit:20"; no keys
		// match all.
		for (int n = 0; n < keys.Length; n++) { keyTem = keyTem + keys[n].ToString() + ":"; }

		List <SoundTemplate> rstData = new List<SoundTemplate>();
		foreach (var item in msData) { if ((item.Key + ":").StartsWith(keyTem)) { rstData.Add(item.Value); } }
		return rstData;
	}

	static public Dictionary <string, SoundTemplate> Dic() {
		Serialize();
		// Returns the shared dictionary, not a copy.
		return msData;
	}

	static public SoundTemplate Tem(params object[] keys) {
		Serialize();
		// At least one key is needed; a missing key gives null.
		string keyTem = keys[0].ToString();
		if (keys.Length > 1) {
			for(int i = 1; i < keys.Length; i++) {
				keyTem = keyTem + ":" + keys[i].ToString();
			}
		}

		SoundTemplate rstData;
		if (msData.TryGetValue(keyTem, out rstData)) { return rstData; }
		return null;
	}
	#endregion
}
