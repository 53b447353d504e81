/*
 * A vehicle that, once entered, drives along its saved yaw, easing toward MaxVelocity while a
 * forward box cast is clear and braking toward zero when it hits something. When a body on the
 * motor layer collides with it, it blackens and detaches each mesh as a loose rigidbody piece,
 * plays an explosion, destroys itself and raises onBeStriked. Serialize must precede Enter to set
 * the heading.
 */
using System;
using LitJson;
using DG.Tweening;
using UnityEngine;

public class MapElementVehicle : MapElement
{
	public static Action<MapElementVehicle, Collision> onBeStriked = null;

	public override MapElementType type
	{
		get { return MapElementType.Vehicle; }
	}

	public override string resPathPrefix
	{
		get { return "Entities/MapElement/Vehicle/"; }
	}

	[Range(0, 32)]
	public float MaxVelocity = 2f;

	public override void Serialize(JsonData jsonData)
	{
		base.Serialize(jsonData);
		// Only yaw is kept, and FixedUpdate reapplies this angle every step to hold the heading.
		mInitEulerAngles = new Vector3(0f, (int)jsonData["ry"], 0f);
		transform.localEulerAngles = mInitEulerAngles;
	}

	public override JsonData ToJson()
	{
		JsonData jsonData = base.ToJson();
		jsonData["ry"] = Mathf.RoundToInt(transform.localEulerAngles.y);
		return jsonData;
	}

	public override void Enter()
	{
		base.Enter();

		mSelfTrans = transform;
		mRigidbody = gameObject.GetComponent<Rigidbody>();
		mRigidbody.centerOfMass = Vector3.zero;
		// Frozen rotation, together with the FixedUpdate reset, keeps collisions from spinning the
		// vehicle.
		mRigidbody.freezeRotation = true;
		mRigidbody.isKinematic = false;

		var renderers = GetComponentsInChildren<MeshRenderer>();
		// Mesh colliders are turned off so only the root collider acts while driving; AddRigidbody
		// turns them back on when the vehicle breaks apart.
		foreach (var mesh in renderers)
		{
			var col = mesh.GetComponent<Collider>();

			if (col)
			{
				col.enabled = false;
			}
		}

		Bounds bounds = gameObject.GetComponent<Collider>().bounds;
		mBoxCastCenter = mSelfTrans.worldToLocalMatrix.MultiplyPoint(bounds.center);
		// Half extents get a 0.05 margin sideways and vertically but are 0.05 shorter forward;
		// e.g. bounds of 2 x 1.5 x 4 give 1.05, 0.8 and 1.95.
		mBoxCastSize = bounds.size * 0.5f + new Vector3(0.05f, 0.05f, -0.05f);
	}


	private const float cBoxCastDistance = 8f;

	private Rigidbody mRigidbody;

	private Transform mSelfTrans;

	private Vector3 mBoxCastCenter = Vector3.zero;

	private Vector3 mBoxCastSize = Vector3.zero;

	private Vector3 mCurrentVelocity = Vector3.zero;

	private Vector3 mInitEulerAngles = Vector3.zero;

	private int mMask = Physics.AllLayers;

	private void Awake()
	{
		// Removes the boundary layer from the mask, so the forward cast ignores it.
		mMask ^= 1 << GameWorldUtils.Layer_Boundary;
	}

	private void Update()
	{
		if (!isRunning)
		{
			return;
		}

		// The centre is stored in local space and converted back to world space each frame, then
		// swept 8 units forward.
		if (Physics.BoxCast(mSelfTrans.localToWorldMatrix.MultiplyPoint(mBoxCastCenter), mBoxCastSize, mSelfTrans.forward, Quaternion.identity, cBoxCastDistance, mMask))
		{
			// Braking lerps at twice the rate of accelerating; at 60 fps, each frame removes about
			// 3.3% of the speed.
			mCurrentVelocity = Vector3.Lerp(mCurrentVelocity, Vector3.zero, Time.deltaTime * 2f);
		}
		else
		{
			mCurrentVelocity = Vector3.Lerp(mCurrentVelocity, MaxVelocity * mSelfTrans.forward, Time.deltaTime);
		}

		mRigidbody.velocity = mCurrentVelocity;
	}

	private void FixedUpdate()
	{
		if (!isRunning) return;

		mSelfTrans.eulerAngles = mInitEulerAngles;
	}

	private void AddRigidbody(MeshRenderer mr)
	{
		var meshObj = mr.gameObject;
		// Reparenting each mesh to the vehicle's parent lets the pieces outlive the Destroy of the
		// vehicle.
		meshObj.transform.parent = mSelfTrans.parent;
		var col = meshObj.GetComponent<Collider>();
		if (col)
		{
			col.enabled = true;
		}

		var rigidbody = meshObj.AddComponent<Rigidbody>();
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		rigidbody.mass = 16f;
		rigidbody.drag = 0.3f;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!isRunning)
		{
			return;
		}

		if (collision.gameObject.layer == GameWorldUtils.Layer_Motor){
			var lightFront = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "frontlights");
			if (lightFront){
				lightFront.SetActive(false);
			}

			var mrs = GetComponentsInChildren<MeshRenderer>();

			for (int i = 0, count = mrs.Length; i < count; ++i){
				mrs[i].material.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
				AddRigidbody(mrs[i]);
			}

			GameManager.PlayITOEffect("baozha", mSelfTrans, 3f).parent = mSelfTrans.parent;
			// Destroy takes effect at the end of the frame, so the callback below still receives
			// the live vehicle.
			Destroy(gameObject);

			if (onBeStriked != null){
				onBeStriked(this, collision);
			}
		}
	}
}
