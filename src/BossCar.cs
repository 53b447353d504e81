/*
 * Car boss that sways its body, steers its wheels and aims a cannon at the target. It fires
 * grenade volleys in a PreAttack/ExcuteAttack loop started by Play. Shot counts and timing come
 * from the current attribute tier, and a scene-root follow node at the boss's z is given to each
 * grenade.
 */
using UnityEngine;

public class BossCar:Boss {
	Transform mBodyRoot;
	Transform mWheelRoot;

	Transform mCannon;
	Transform mFollowNode;
	int mAttackTimes;
	protected override void Init () {
		base.Init ();
		mFollowNode = new GameObject ("__BossCar__FollowNode").transform;
		mCannon = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "cannon").transform;
		mBodyRoot = YHUtils.FindGameObjectByName (gameObject, "body").transform;
		mWheelRoot = YHUtils.FindGameObjectByName (gameObject, "wheel").transform;
	}

	protected override void Update(){
		base.Update();
		// Kept on the road centreline at the boss's z, and removed in OnDestroy since it is not a
		// child.
		mFollowNode.position = new Vector3 (0, 0, transform.position.z);

		if (target) {
			float deltaTime = Time.deltaTime;
			// Pitch shakes at a rate of 16 scaled by forward speed, while yaw and roll follow
			// lateral speed. The wheels then copy only the body's yaw.
			mBodyRoot.localRotation = Quaternion.Slerp (mBodyRoot.localRotation,
				Quaternion.Euler (Mathf.Sin (Time.time * 16) * velocity.z * 0.1f, velocity.x * 2, -velocity.x),
				deltaTime * 8);
			mWheelRoot.localEulerAngles = Vector3.up * mBodyRoot.localEulerAngles.y;
			mCannon.LookAt (target);
		}
	}

	void OnDestroy(){
		if (mFollowNode) Destroy (mFollowNode.gameObject);
	}

	/// <summary>
	/// Unlike the beast, the first shot fires at once with no wind-up animation.
	/// </summary>
	void PreAttack(){
		mAttackTimes = UnityEngine.Random.Range (attribute.attackMinComb, attribute.attackMaxComb + 1);
		ExcuteAttack ();
	}

	void ExcuteAttack(){
		SampleSound2D.PlayEffect ("1028");
		GameManager.PlayITOEffect ("weapon11", mCannon, 1).localPosition = new Vector3 (0, 0, 1.8f);

		Grenade grenade = GameManager.PlayITOEffect ("grenade", null, 5).gameObject.AddComponent<Grenade> ();
		GameManager.TranslateEffectSimulationWorldToCustom (grenade.transform, mFollowNode);
		grenade.ATK = attribute.ATK;
		grenade.boss = this;
		grenade.transform.position = mCannon.position + mCannon.forward * 1.8f;
		Rigidbody rig = grenade.gameObject.AddComponent<Rigidbody> ();
		rig.velocity = new Vector3 (0, 0, velocity.z);
		rig.AddForce (mCannon.forward * 32, ForceMode.Impulse);
		rig.interpolation = RigidbodyInterpolation.Interpolate;

		// The gap between shots is attackCombInterval, and after the last shot the pause is
		// attackCD.
		if(--mAttackTimes > 0){
			Invoke ("ExcuteAttack", attribute.attackCombInterval);
		}else{
			Invoke ("PreAttack", attribute.attackCD);
		}
	}

	public override void Play(){
		base.Play ();
		Invoke ("PreAttack", attribute.attackCD);
	}
}
