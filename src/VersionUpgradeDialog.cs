/*
 * Instantiates the upgrade dialog only when the remote version parameter and the app version both
 * parse and the remote one is higher; 1.2.10 beats 1.2.9, since System.Version compares each part
 * as a number, not as text.
 */
using System;
using UnityEngine;

public static class VersionUpgradeDialog {
	public static void Show(){
		string remote;
		Version remoteVersion, localVersion;
		if (!GameApplication.Instance.remoteParams.TryGetValue ("version", out remote) || !Version.TryParse (remote, out remoteVersion)
			|| !Version.TryParse (Application.version, out localVersion) || remoteVersion <= localVersion) {
			Debug.Log ("VersionUpgradeDialog: no upgrade (remote " + remote + ", local " + Application.version + ")");
			return;
		}
		Debug.Log ("VersionUpgradeDialog: upgrade " + Application.version + " -> " + remote);
		YHUtils.Instantiate ("UI/Prefabs/VersionUpgradeDialog", YHUtils.RootCanvas.transform);
	}
}
