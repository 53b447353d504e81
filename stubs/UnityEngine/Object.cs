// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform): plain, no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontUnloadUnusedAsset = 32 }

	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

	public class Object
	{
		public virtual string name { get; set; }
		public HideFlags hideFlags;
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			foreach (Transform t in copy.GetComponentsInChildren<Transform>(true)) EngineLoop.Register(t.gameObject);
			if (parent) copy.transform.SetParent(parent, false);
			EngineLoop.Awaken(copy);
			return (T)map[original];
		}

		static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
			go.activeSelfInternal = src.activeSelf;
			if (src.transform is RectTransform rt) go.AddComponent<RectTransform>().sizeDelta = rt.sizeDelta;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = t;
			foreach (Component c in src.components)
				if (!(c is Transform)) map[c] = go.AddComponentInternal(c.GetType());
			foreach (Transform child in src.transform) Clone(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
			for (Type type = src.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = f.GetValue(src);
					if (v is Array a)
					{
						a = (Array)a.Clone();
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue(i) is Object o && map.TryGetValue(o, out Object m)) a.SetValue(m, i);
						v = a;
					}
					else if (v is Object o && map.TryGetValue(o, out Object m)) v = m;
					f.SetValue(dst, v);
				}
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfInternal = true, isAsset, keep;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { EngineLoop.Register(this); }
		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			isAsset = unregistered;
			transform = (Transform)AddComponentInternal(typeof(Transform));
		}

		public GameObject gameObject => this;
		public bool activeSelf => activeSelfInternal;
		public bool activeInHierarchy => !isAsset && !destroyed && activeSelfInternal && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool activeChain => activeSelfInternal && (transform.parent == null || transform.parent.gameObject.activeChain);

		public void SetActive(bool value)
		{
			if (activeSelfInternal == value) return;
			activeSelfInternal = value;
			if (value) EngineLoop.Awaken(this);
		}

		internal Component AddComponentInternal(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is Transform t && transform != null)
			{
				Transform old = transform;
				t.localPosition = old.localPosition;
				t.localRotation = old.localRotation;
				t.localScale = old.localScale;
				t.parentInternal = old.parentInternal;
				if (t.parentInternal) t.parentInternal.children[t.parentInternal.children.IndexOf(old)] = t;
				foreach (Transform child in old.children) child.parentInternal = t;
				t.children = old.children;
				components[components.IndexOf(old)] = t;
				transform = t;
				return t;
			}
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && transform is RectTransform) return transform;
			Component c = AddComponentInternal(type);
			if (c is MonoBehaviour m && activeInHierarchy) EngineLoop.AwakeOne(m);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeChain) return;
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default;
		}

		public static GameObject Find(string name) => EngineLoop.objects.Find(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool waitFixed, done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) => EngineLoop.AddTimer(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddTimer(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineLoop.timers.RemoveAll(t => t.owner == (object)this);
		public void CancelInvoke(string methodName) => EngineLoop.timers.RemoveAll(t => t.owner == (object)this && t.method == methodName);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			EngineLoop.coroutines.Add(co);
			EngineLoop.Step(co);
			return co;
		}
		public void StopAllCoroutines() { foreach (Coroutine co in EngineLoop.coroutines) if (co.owner == (object)this) co.done = true; }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 mLocalPosition;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;
		internal Transform parentInternal;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
		public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value; }
		public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
		public Vector3 localEulerAngles { get => mLocalRotation.eulerAngles; set => mLocalRotation = Quaternion.Euler(value); }

		public Transform parent { get => parentInternal; set => SetParent(value, true); }
		public Transform root => parentInternal == null ? this : parentInternal.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentInternal?.children.Remove(this);
			parentInternal = p;
			p?.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			localScale = p == null ? scale : new Vector3(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
		}
		public void SetAsFirstSibling()
		{
			if (parentInternal == null) return;
			parentInternal.children.Remove(this);
			parentInternal.children.Insert(0, this);
		}
		public int GetSiblingIndex() => parentInternal == null ? 0 : parentInternal.children.IndexOf(this);

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
				return parentInternal == null ? m : parentInternal.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 position
		{
			get => parentInternal == null ? mLocalPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(mLocalPosition);
			set => mLocalPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => parentInternal == null ? mLocalRotation : parentInternal.rotation * mLocalRotation;
			set => mLocalRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentInternal == null ? mLocalScale : Vector3.Scale(parentInternal.lossyScale, mLocalScale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);

		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}
}
