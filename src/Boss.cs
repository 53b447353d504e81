/*
 * Spawns and runs a boss that drives ahead of the player on the road. Create adds the subclass
 * component to a prefab, then Init sets the starting position and picks the attribute tier from
 * HP. Each frame, Update chases the target, drops rockets at fixed z steps, and flies any captured
 * warhead into the boss. BeAttacked hands a warhead over to that flight. Play starts the
 * one-second lane-switch loop, and subclasses add their own attack loops on top of it.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Boss:MonoBehaviour {
	/// <summary>
	/// The template type must be car, copter or beast, since no other case assigns a boss; template
	/// is set before Init because Init reads it.
	/// </summary>
	public static Boss Create(BossTemplate template){
		Boss boss = null;
		switch(template.type){
		case BossType.car:
			boss = YHUtils.Instantiate (template.prefabPath).AddComponent<BossCar> ();
			break;
		case BossType.copter:
			boss = YHUtils.Instantiate (template.prefabPath).AddComponent<BossCopter> ();
			break;
		case BossType.beast:
			boss = YHUtils.Instantiate (template.prefabPath).AddComponent<BossBeast> ();
			break;
		}
		boss.template = template;
		boss.Init ();
		return boss;
	}

	public event Action onDeath;
	public Transform target;
	public Vector3 velocity { get { return mVelocity; } }
	public Transform attackTarget { get; private set; }
	public BossTemplate template { get; private set;}
	public BossAttributeTemplate attribute{ get; private set;}
	public int HP{ get; private set; }
	Vector3 mVelocity = Vector3.zero;

	/// <summary>
	/// Goes from 0 to 1 over one second after each lane switch, so sideways speed eases in instead
	/// of jumping.
	/// </summary>
	float mFollowLerp;
	float mFollowTargetX;
	float mNextWeaponGenerateZ;
	Transform mWarheadRoot;
	Transform mWarheadRotate;
	Transform mWarheadObject;
	Motorcycle mAggressor;
	Transform mTriggerEffect;	//触发技能出现的特效

	/// <summary>
	/// Builds a warhead root under the boss with a spin node beneath it. It starts the boss at full
	/// HP on the left edge at keepDistance, and puts the first rocket at z =
	/// generateRocketInterval. RefreshAttribute must run before keepDistance is read.
	/// </summary>
	protected virtual void Init () {
		attackTarget = transform.Find ("attackTarget");
		mWarheadRoot = YHUtils.AddChild (new GameObject ("warheadRoot"), transform).transform;
		mWarheadRotate = YHUtils.AddChild (new GameObject ("warheadRotateNode"), mWarheadRoot).transform;

		HP = template.maxHP;
		RefreshAttribute ();

		mFollowTargetX = -template.halfRoadWidth;
		transform.position = new Vector3 (mFollowTargetX, template.driveHeight, attribute.keepDistance);
		mNextWeaponGenerateZ = attribute.generateRocketInterval;
	}

	/// <summary>
	/// Reschedules itself every second. It only flips to the opposite lane once the boss is within
	/// 0.3 of its current lane, and then only half the time.
	/// </summary>
	void OnRandomFollow(){
		if(Mathf.Abs(mFollowTargetX - transform.position.x) < 0.3f && UnityEngine.Random.Range(0, 2) == 0){
			mFollowLerp = 0;
			mFollowTargetX = -mFollowTargetX;
		}
		Invoke ("OnRandomFollow", 1);
	}

	/// <summary>
	/// Maps lost HP onto the tier list. With maxHP 10 and 3 tiers, HP 10 gives 0, HP 6 gives 4/10*3
	/// = 1.2, so tier 1, and HP 1 gives 2.7, so tier 2. Callers only run this with HP ≥ 1, which
	/// keeps the index below the count.
	/// </summary>
	void RefreshAttribute(){
		int index = (int)((float)(template.maxHP - HP) / template.maxHP * template.attributeList.Count);
		BossAttributeTemplate newAttribute = template.attributeList [index];
		BossAttributeTemplate oldAttribute = attribute;
		if (newAttribute != oldAttribute) {
			attribute = newAttribute;
			OnAttributeChanged (newAttribute, oldAttribute);
		}
	}

	protected virtual void OnAttributeChanged(BossAttributeTemplate newAttribute, BossAttributeTemplate oldAttribute){
		// A tier with an empty triggerEffect leaves the current effect in place; a new effect
		// replaces the old one only when the name differs.
		if (newAttribute.triggerEffect != string.Empty) {
			if (oldAttribute == null || oldAttribute.triggerEffect != newAttribute.triggerEffect) {
				if(mTriggerEffect)Destroy (mTriggerEffect.gameObject);
				mTriggerEffect = GameManager.PlayITOEffect (newAttribute.triggerEffect, transform);
			}
		}
	}

	protected virtual void Update() {
		if (target) {
			float deltaTime = Time.deltaTime;
			float distance = transform.position.z - target.position.z;
			mFollowLerp = Mathf.Clamp01 (mFollowLerp + deltaTime);
			// Forward speed eases toward 80 while the boss is closer than keepDistance ahead of
			// the target, and toward 0 once it is farther.
			mVelocity.z = Mathf.Lerp (mVelocity.z, distance < attribute.keepDistance ? 80 : 0, deltaTime);
			// Sideways speed grows with lane offset, ease-in and forward speed. An offset of 4, a
			// lerp of 0.5 and z speed 80 give 4*0.25*8 = 8.
			mVelocity.x = (mFollowTargetX - transform.position.x) * mFollowLerp * mFollowLerp * mVelocity.z * 0.1f;
			transform.position += mVelocity * deltaTime;
		}

		// A rocket is placed once the boss is within 50 of the next mark, at half the road offset
		// opposite the boss's lane. Lane switching then pauses for 2 seconds.
		if (transform.position.z + 50 > mNextWeaponGenerateZ) {
			Transform t = YHUtils.Instantiate ("Entities/Boss/rocket").transform;
			GameManager.PlayITOEffect ("daoju", t);
			t.position = new Vector3 (-mFollowTargetX * 0.5f, 0, mNextWeaponGenerateZ);
			Destroy (t.gameObject, 10);
			mNextWeaponGenerateZ = mNextWeaponGenerateZ + attribute.generateRocketInterval;
			CancelInvoke ("OnRandomFollow");
			Invoke ("OnRandomFollow", 2);
		}

		if (mWarheadObject) {
			// The warhead moves 20 units per second toward attackTarget in the boss's local space,
			// and hits when the remaining distance fits in one step.
			if (mAggressor) {
				mWarheadRoot.LookAt (attackTarget);
				float distance = Time.deltaTime * 20;
				if (Vector3.Distance (mWarheadRoot.localPosition, attackTarget.localPosition) <= distance) {
					SampleSound2D.PlayEffect ("1003");
					GameManager.PlayITOEffect ("baozha", attackTarget, 5).position = mWarheadObject.position;
					Transform fx = mWarheadObject.GetChild(0);
					// The trail is detached first so it can fade for 2 seconds after the warhead
					// is gone.
					fx.parent = null;
					Destroy (fx.gameObject, 2);
					Destroy (mWarheadObject.gameObject);
					mAggressor = null;
					if (--HP > 0) {
						RefreshAttribute ();
					} else {
						if (onDeath != null)
							onDeath ();
						
						// On death every mesh is darkened, detached, and flung along the travel
						// direction at speed 32. Only this component is destroyed; the meshes live
						// on as loose rigidbodies.
						MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer> ();
						for (int i = 0, l = mrs.Length; i < l; i++) {
							MeshRenderer mr = mrs [i];
							mr.material.color = new Color (0.1f, 0.1f, 0.1f, 1);
							GameObject go = mr.gameObject;
							go.transform.parent = null;
							Rigidbody rigidbody = go.AddComponent<Rigidbody> ();
							rigidbody.velocity = velocity.normalized * 32;
							rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
							rigidbody.mass = 16;
							rigidbody.drag = 0.3f;
						}
						Destroy (this);
					}
				} else {
					mWarheadRoot.localPosition = mWarheadRoot.localPosition + mWarheadRoot.forward * distance;
				}
			} else {
				SampleSound2D.PlayEffect ("1003");
				GameManager.PlayITOEffect ("baozha", null, 5).position = mWarheadObject.position;
				Transform fx = mWarheadObject.GetChild (0);
				fx.parent = null;
				Destroy (fx.gameObject, 2);
				Destroy (mWarheadObject.gameObject);
			}
		}
	}

	/// <summary>
	/// Moves the warhead root to the warhead's pose and re-parents the warhead under the spin node.
	/// The node does five 0.5-second turns while the warhead swings out 2 units and back, so the
	/// warhead spirals toward the boss.
	/// </summary>
	public virtual void BeAttacked(Transform warhead, Motorcycle aggressor){
		mAggressor = aggressor;
		mWarheadRoot.position = warhead.position;
		mWarheadRoot.rotation = warhead.rotation;
		mWarheadObject = warhead;
		mWarheadObject.parent = mWarheadRotate;
		mWarheadRotate.localEulerAngles = new Vector3 (0, 0, UnityEngine.Random.Range (0, 360));
		mWarheadRotate.DOLocalRotate (new Vector3 (0, 0, 360), 0.5f, RotateMode.Fast).SetLoops (5).SetRelative ().SetEase (Ease.Linear);
		mWarheadObject.DOLocalMoveX (2, 0.85f + UnityEngine.Random.Range (0, 0.15f)).SetLoops (2, LoopType.Yoyo).SetEase (Ease.OutSine);
		GameManager.PlayITOEffect ("trail", mWarheadObject);
		SampleSound2D.PlayEffect ("1001");
		GameApplication.Instance.TapticImpact (YHApplication.TapticImpactType.Medium);
	}

	public virtual void Play(){
		OnRandomFollow ();
	}
}
