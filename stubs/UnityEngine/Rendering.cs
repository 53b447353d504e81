// Stand-in for Unity's renderer, GPU, camera, animation and audio parts: plain state holders that draw and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		internal static Dictionary<int, object> globals = new Dictionary<int, object>();
		static Dictionary<string, int> sIDs = new Dictionary<string, int>();

		/// <summary>
		/// Any name gives a new Shader in this stub, where Unity gives null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name)
		{
			if (!sIDs.TryGetValue(name, out int id)) sIDs[name] = id = sIDs.Count + 1;
			return id;
		}
		/// <summary>
		/// This is an empty body: no keyword state is kept, unlike Unity.
		/// </summary>
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalTexture(string name, Texture value) => SetGlobalTexture(PropertyToID(name), value);
		public static void SetGlobalTexture(int id, Texture value) => globals[id] = value;
		public static Texture GetGlobalTexture(string name) => globals.TryGetValue(PropertyToID(name), out object v) ? v as Texture : null;
		public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
		public static void SetGlobalFloat(int id, float value) => globals[id] = value;
		public static float GetGlobalFloat(string name) => globals.TryGetValue(PropertyToID(name), out object v) ? (float)v : 0f;
		public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public bool SetPass(int pass) => true;
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture { }
	public enum RenderTextureFormat { ARGB32, R8 }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
			new RenderTexture { width = width, height = height, name = "TempBuffer" };
		public static void ReleaseTemporary(RenderTexture temp) => temp.destroyed = true;
	}

	public static class Graphics
	{
		public struct Draw { public Texture source; public RenderTexture target; public Rect rect; public int pass; }
		public static List<Draw> draws = new List<Draw>();
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) =>
			draws.Add(new Draw { source = source, target = dest, pass = pass, rect = new Rect(0, 0, dest.width, dest.height) });
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat, int pass) =>
			draws.Add(new Draw { source = texture, target = RenderTexture.active, pass = pass, rect = screenRect });
	}

	public static class GL
	{
		public const int TRIANGLE_STRIP = 5;
		public static List<Vector3> vertices = new List<Vector3>();
		public static Rect pixelMatrix;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) => pixelMatrix = new Rect(left, top, right - left, bottom - top);
		public static void Begin(int mode) { }
		public static void TexCoord(Vector3 v) { }
		public static void Vertex(Vector3 v) => vertices.Add(v);
		public static void End() { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Vector3 center, size = Vector3.one;
		Material mMaterial;
		public Material material { get => mMaterial ?? (mMaterial = new Material(null)); set => mMaterial = value; }
		/// <summary>
		/// Bounds come from the center and size fields, not from a mesh as in Unity.
		/// </summary>
		public Bounds bounds => Physics.WorldBox(transform, center, size);
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public enum ParticleSystemSimulationSpace { Local, World, Custom }
	public class ParticleSystem : Component
	{
		public ParticleSystemSimulationSpace simulationSpace;
		public Transform customSimulationSpace;
		public MainModule main => new MainModule(this);
		public struct MainModule
		{
			readonly ParticleSystem mSystem;
			internal MainModule(ParticleSystem system) { mSystem = system; }
			public ParticleSystemSimulationSpace simulationSpace { get => mSystem.simulationSpace; set => mSystem.simulationSpace = value; }
			public Transform customSimulationSpace { get => mSystem.customSimulationSpace; set => mSystem.customSimulationSpace = value; }
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;
		/// <summary>
		/// Unlike Unity, the camera's enabled state is not checked, so a disabled camera tagged
		/// MainCamera can be returned.
		/// </summary>
		public static Camera main => EngineLoop.Components<Camera>().Find(c => c.gameObject.tag == "MainCamera");

		Vector2 Half(float depth)
		{
			float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * Screen.width / Screen.height, h);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = Half(p.z);
			return new Vector3((p.x / half.x * 0.5f + 0.5f) * Screen.width, (p.y / half.y * 0.5f + 0.5f) * Screen.height, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = Half(position.z);
			var p = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * p;
		}
	}

	public class AudioClip : Object { public float length = 1f; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		float mStart = -1f;
		public bool isPlaying => mStart >= 0f && (loop || Time.time < mStart + (clip ? clip.length : 0f));
		public void Play() => mStart = Time.time;
		public void PlayDelayed(float delay) => mStart = Time.time + delay;
		public void Stop() => mStart = -1f;
	}

	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public struct AnimatorStateInfo
	{
		public int fullPathHash;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		public string entryState = "Entry";
		public float clipLength = 1f;
		public bool applyRootMotion;
		public Vector3 lookAtPosition, lookAtWeight;
		public Dictionary<AvatarIKGoal, Vector3> ikPositions { get; } = new Dictionary<AvatarIKGoal, Vector3>();
		public Dictionary<AvatarIKGoal, float> ikWeights { get; } = new Dictionary<AvatarIKGoal, float>();
		Dictionary<int, float> mFloats = new Dictionary<int, float>();
		Dictionary<int, bool> mBools = new Dictionary<int, bool>();
		string mState;
		float mStateTime, mFade;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public string state => mState ?? entryState;
		public void SetFloat(int id, float value) => mFloats[id] = value;
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			mFloats[id] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(int id) => mFloats.TryGetValue(id, out float v) ? v : 0f;
		public void SetBool(int id, bool value) => mBools[id] = value;
		public bool GetBool(int id) => mBools.TryGetValue(id, out bool v) && v;

		public void Play(string stateName) => CrossFade(stateName, 0f);
		public void CrossFade(string stateName, float transitionDuration)
		{
			mState = stateName;
			mStateTime = 0f;
			mFade = transitionDuration;
		}
		/// <summary>
		/// layerIndex is ignored: one state and one fade timer stand for every layer.
		/// </summary>
		public bool IsInTransition(int layerIndex) => mFade > 0f;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { fullPathHash = StringToHash("Base Layer." + state), normalizedTime = mStateTime / clipLength };

		internal void Tick(float dt)
		{
			mFade -= dt;
			mStateTime += dt;
			// A played state returns to the entry state as soon as clipLength has run, with no
			// fade, in place of the transitions of a Unity controller.
			if (state != entryState && mStateTime >= clipLength) CrossFade(entryState, 0f);
		}

		public void SetLookAtPosition(Vector3 position) => lookAtPosition = position;
		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight) => lookAtWeight = new Vector3(weight, bodyWeight, headWeight);
		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => ikPositions[goal] = position;
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikWeights[goal] = value;
	}
}
