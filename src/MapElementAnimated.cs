/*
 * Places an animated prop from its JSON position and whole-degree rotation, then plays the
 * DOTweenPath under its first child. Depending on launchMode, that happens at Enter, once the main
 * camera passes it along z, or not at all. Serialize must run before Enter, because it caches the
 * first child that Launch shows and plays.
 */
using LitJson;
using DG.Tweening;
using UnityEngine;

public class MapElementAnimated : MapElement
{
	public enum LaunchMode
	{
		immediate,
		offscreen,
		none
	}

	/// <summary>
	/// Offscreen is the default; none leaves the prop idle after Enter.
	/// </summary>
	public LaunchMode launchMode = LaunchMode.offscreen;

	public bool initialVisible;

	public override MapElementType type
	{
		get { return MapElementType.Animated; }
	}

	public override string resPathPrefix
	{
		get { return "Entities/MapElement/Animated/"; }
	}

	public override void Serialize(JsonData jsonData)
	{
		transform.localPosition = new Vector3((float)(double)jsonData["px"], (float)(double)jsonData["py"], (float)(double)jsonData["pz"]);
		// Angles are read as integers because ToJson rounds them, e.g. 44.7 degrees is saved and
		// restored as 45.
		transform.localEulerAngles = new Vector3((int)jsonData["rx"], (int)jsonData["ry"], (int)jsonData["rz"]);
		mRootNode = transform.GetChild(0).gameObject;

		if (mRootNode.activeSelf != initialVisible)
		{
			mRootNode.SetActive(initialVisible);
		}
	}

	public override JsonData ToJson()
	{
		return new JsonData()
		{
			["path"] = resPathPrefix + name,
			["px"] = transform.localPosition.x,
			["py"] = transform.localPosition.y,
			["pz"] = transform.localPosition.z,
			["rx"] = Mathf.RoundToInt(transform.localEulerAngles.x),
			["ry"] = Mathf.RoundToInt(transform.localEulerAngles.y),
			["rz"] = Mathf.RoundToInt(transform.localEulerAngles.z)
		};
	}

	public override void Enter()
	{
		base.Enter();

		switch (launchMode)
		{
		case LaunchMode.immediate:
			Launch();
			break;
		case LaunchMode.offscreen:
			mCameraTrans = Camera.main.transform;
			// Polls once a second after a one-second delay instead of every frame.
			InvokeRepeating("OnLaunchTest", 1f, 1f);
			break;
		}
	}

	public override float refz
	{
		get { return 999999; }
	}

	private Transform mCameraTrans;

	private GameObject mRootNode;

	private void OnLaunchTest()
	{
		// Fires when the camera's world z passes the prop's; cancelling first makes Launch run
		// only once.
		if (mCameraTrans.position.z > transform.position.z)
		{
			CancelInvoke("OnLaunchTest");

			Launch();
		}
	}

	private void Launch()
	{
		if (!mRootNode.activeSelf)
		{
			mRootNode.SetActive(true);
		}

		DOTweenPath dotp = mRootNode.GetComponentInChildren<DOTweenPath>();
		if (dotp)
		{
			dotp.DOPlay();
		}
	}
}
