// Stand-in for Unity's Resources (reads Resources/ beside the assemblies: prefab text files, tables, placeholder art) and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class TextAsset : Object { public string text; }

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			string key = typeof(T).Name + ":" + path;
			if (cache.TryGetValue(key, out Object asset)) return asset as T;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path)), file = Path.GetFileName(path);
			string found = Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file) : null;
			if (found == null) return null;
			string ext = Path.GetExtension(found);
			if (typeof(T) == typeof(GameObject)) asset = ext == ".prefab" ? Prefab.Parse(File.ReadAllLines(found)) : null;
			else if (typeof(T) == typeof(TextAsset)) asset = ext == ".txt" || ext == ".json" ? new TextAsset { text = File.ReadAllText(found) } : null;
			else asset = (Object)Activator.CreateInstance(typeof(T) == typeof(Texture) ? typeof(Texture2D) : typeof(T));
			if (asset != null && !(asset is GameObject)) asset.name = file;
			return (T)(cache[key] = asset);
		}

		public static void UnloadAsset(Object asset)
		{
			foreach (var pair in cache.Where(p => p.Value == (object)asset).ToList()) cache.Remove(pair.Key);
		}
	}

	static class Prefab
	{
		/// <summary>
		/// Prefabs here are indented text, not Unity's serialized assets. Each level of nesting is
		/// two spaces, and the object name comes before ': ', followed by comma-separated component
		/// names with optional (field=value;...) lists. Fields are set only after every line is
		/// read, so a value may name an object defined later.
		/// </summary>
		internal static GameObject Parse(string[] lines)
		{
			var objects = new List<GameObject>();
			var stack = new List<Transform>();
			var fields = new List<(Object target, string field, string value)>();
			foreach (string raw in lines)
			{
				if (raw.Trim().Length == 0) continue;
				int depth = (raw.Length - raw.TrimStart().Length) / 2;
				string line = raw.Trim();
				int colon = line.IndexOf(": ");
				if (colon < 0) colon = line.EndsWith(":") ? line.Length - 1 : line.Length;
				var go = new GameObject(line.Substring(0, colon), true);
				objects.Add(go);
				stack.RemoveRange(depth, stack.Count - depth);
				if (depth > 0) go.transform.SetParent(stack[depth - 1], false);
				stack.Add(go.transform);
				foreach (string part in Split(colon < line.Length ? line.Substring(colon + 1) : string.Empty, ','))
				{
					int open = part.IndexOf('(');
					string typeName = (open < 0 ? part : part.Substring(0, open)).Trim();
					if (typeName.Length == 0) continue;
					Object target = go;
					if (typeName != "GameObject")
					{
						Type type = FindType(typeName) ?? throw new Exception("Prefab: unknown component " + typeName);
						target = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponentInternal(type);
						stack[depth] = go.transform;
					}
					if (open < 0) continue;
					foreach (string arg in Split(part.Substring(open + 1, part.LastIndexOf(')') - open - 1), ';'))
					{
						int eq = arg.IndexOf('=');
						fields.Add((target, arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim()));
					}
				}
			}
			foreach (var (target, field, value) in fields)
			{
				if (target is GameObject go)
				{
					if (field == "active") go.activeSelfInternal = bool.Parse(value);
					else if (field == "layer") go.layer = int.Parse(value);
					else go.tag = value;
					continue;
				}
				Type type = target.GetType();
				FieldInfo f = type.GetField(field);
				PropertyInfo p = f == null ? type.GetProperty(field) : null;
				if (f == null && p == null) throw new Exception("Prefab: " + type.Name + " has no " + field);
				object v = Convert(f?.FieldType ?? p.PropertyType, value, objects);
				if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
			}
			return objects[0];
		}

		static IEnumerable<string> Split(string text, char separator)
		{
			int level = 0, start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				if (i == text.Length || (text[i] == separator && level == 0))
				{
					yield return text.Substring(start, i - start);
					start = i + 1;
				}
				else if (text[i] == '(') level++;
				else if (text[i] == ')') level--;
			}
		}

		static Type FindType(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
				.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));

		static object Convert(Type type, string value, List<GameObject> objects)
		{
			if (type.IsArray)
			{
				string[] parts = value.Split('|');
				Array a = Array.CreateInstance(type.GetElementType(), parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(type.GetElementType(), parts[i], objects), i);
				return a;
			}
			float[] n = type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color)
				? value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray() : null;
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(GameObject)) return objects.First(o => o.name == value);
			if (typeof(Component).IsAssignableFrom(type)) return objects.First(o => o.name == value).GetComponent(type);
			if (typeof(Object).IsAssignableFrom(type)) return typeof(Resources).GetMethod("Load").MakeGenericMethod(type).Invoke(null, new object[] { value });
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}

	public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

	namespace SceneManagement
	{
		public struct Scene { public string name; }

		public static class SceneManager
		{
			static string sActive = "Main", sPending;
			static AsyncOperation sOperation;

			public static Scene GetActiveScene() => new Scene { name = sActive };
			public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
			public static AsyncOperation LoadSceneAsync(string sceneName)
			{
				sPending = sceneName;
				return sOperation = new AsyncOperation();
			}

			internal static void ApplyPendingLoad()
			{
				if (sPending == null) return;
				foreach (GameObject go in EngineLoop.objects.ToArray())
					if (go.transform.parent == null && !go.keep) EngineLoop.DestroyNow(go);
				sActive = sPending;
				sPending = null;
				sOperation.isDone = true;
				Debug.Log("Scene loaded: " + sActive);
			}

			internal static void Reset()
			{
				sActive = "Main";
				sPending = null;
			}
		}
	}
}
