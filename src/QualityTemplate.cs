/*
 * Table of bare keys parsed lazily from CSV text ConfigManager supplies: rows end with %-%\n and
 * fields split on %^%, of which only the first is kept. SetSerializeCsv stores the text and marks
 * it unparsed; the next lookup parses it into one shared dictionary. Tem matches colon-joined keys
 * exactly, while Lis returns entries under a key prefix.
 */
using System;
using System.Collections.Generic;

public class QualityTemplate {
	public string key;

	#region 数据表
	static protected Dictionary <string, QualityTemplate> msData = new Dictionary<string, QualityTemplate>();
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
		// the new text, and the next lookup parses once more.
		ConfigManager.Initialize();
		msData.Clear();

		// A repeated key makes Add throw.
		string[] dataL = sCSV.Split(new string[]{"%-%\n"}, StringSplitOptions.None);
		for (int i = 0; i < dataL.Length; i++) {
			string[] data = dataL[i].Split(new string[]{"%^%"}, StringSplitOptions.None);
			QualityTemplate template = new QualityTemplate();
			template.key = data[0];
			msData.Add(template.key, template);
		}
	}

	static public List<QualityTemplate> Lis(params object[] keys) {
		Serialize();
		string keyTem = string.Empty;
		// Keys ["q", 2] give the prefix "q:2:", which matches "q:2" but not "q:20"; no keys match
		// every entry.
		for (int n = 0; n < keys.Length; n++) { keyTem = keyTem + keys[n].ToString() + ":"; }

		List <QualityTemplate> rstData = new List<QualityTemplate>();
		foreach (var item in msData) { if ((item.Key + ":").StartsWith(keyTem)) { rstData.Add(item.Value); } }
		return rstData;
	}

	static public Dictionary <string, QualityTemplate> Dic() {
		Serialize();
		// Returns the shared dictionary, not a copy.
		return msData;
	}

	static public QualityTemplate Tem(params object[] keys) {
		Serialize();
		// At least one key is needed; a missing key gives null.
		string keyTem = keys[0].ToString();
		if (keys.Length > 1) {
			for(int i = 1; i < keys.Length; i++) {
				keyTem = keyTem + ":" + keys[i].ToString();
			}
		}

		QualityTemplate rstData;
		if (msData.TryGetValue(keyTem, out rstData)) { return rstData; }
		return null;
	}
	#endregion
}
