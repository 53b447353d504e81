// Stand-in for the maker's YH framework utilities (YHUtils).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class YHUtils {
	static readonly string[] sLayers = { "Boundary", "Wheel", "Road", "Motor", "Gem", "AccelerationRibbon", "Walker", "Vehicle", "Rocket", "Grenade", "Obstacle", "SlowZone" };
	static Canvas sRootCanvas;

	public static GameObject Instantiate(string path, Transform parent = null) {
		GameObject prefab = Resources.Load<GameObject>(path);
		GameObject go = Object.Instantiate(prefab, parent);
		go.name = prefab.name;
		return go;
	}

	public static GameObject Instantiate(string path, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale) =>
		SetLocal(Instantiate(path, parent), position, rotation, scale);

	public static GameObject AddChild(GameObject child, Transform parent) => AddChild(child, parent, Vector3.zero, Quaternion.identity, Vector3.one);

	public static GameObject AddChild(GameObject child, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale) {
		child.transform.parent = parent;
		return SetLocal(child, position, rotation, scale);
	}

	static GameObject SetLocal(GameObject go, Vector3 position, Quaternion rotation, Vector3 scale) {
		Transform t = go.transform;
		t.localPosition = position;
		t.localRotation = rotation;
		t.localScale = scale;
		return go;
	}

	public static GameObject FindGameObjectByName(GameObject root, string name) {
		foreach (Transform t in root.transform)
			if (t.name == name) return t.gameObject;
		return null;
	}

	public static GameObject FindGameObjectByNameInAllChildren(GameObject root, string name) {
		foreach (Transform t in root.transform) {
			if (t.name == name) return t.gameObject;
			GameObject found = FindGameObjectByNameInAllChildren(t.gameObject, name);
			if (found) return found;
		}
		return null;
	}

	public static T FindComponent<T>(GameObject root, string name) where T : Component {
		GameObject go = FindGameObjectByNameInAllChildren(root, name);
		return go ? go.GetComponent<T>() : null;
	}

	// The layer mask (not the index) of a layer named in GameWorldUtils.
	public static int NameToLayer(string name) {
		int i = Array.IndexOf(sLayers, name);
		return i < 0 ? 0 : 1 << (i + 8);
	}

	public static Canvas RootCanvas {
		get {
			if (!sRootCanvas) {
				GameObject go = Instantiate("UI/RootCanvas");
				Object.DontDestroyOnLoad(go);
				sRootCanvas = go.GetComponent<Canvas>();
			}
			return sRootCanvas;
		}
	}
}
