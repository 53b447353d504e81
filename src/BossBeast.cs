/*
 * Beast boss that adds animation, body sway, head aiming and grenade volleys to the base boss.
 * Play starts a loop of PreAttack and ExcuteAttack scheduled with Invoke. A separate follow node
 * tracks the boss's z on the centreline, and each grenade is given that node.
 */
using DG.Tweening;
using UnityEngine;

public class BossBeast:Boss {
	Transform mBodyRoot;
	Transform mFollowNode;

	Transform mLookAtNode;
	int mAttackTimes;
	Animator mAnimator;
	protected override void Init () {
		base.Init ();

		mAnimator = GetComponent<Animator>();
		mBodyRoot = YHUtils.FindGameObjectByName (gameObject, "root").transform;
		mLookAtNode = YHUtils.FindGameObjectByNameInAllChildren (gameObject, "LookAt").transform;
		// This node is created at the scene root, not as a child, so OnDestroy must remove it.
		mFollowNode = new GameObject ("__BossBeast__FollowNode").transform;
		transform.localRotation = Quaternion.Euler (-15, 0, 0);
		// On death the body turns around and the boss slides forward by its current z speed. The
		// tilt is undone and the dead clip plays.
		onDeath += (()=>{
			mBodyRoot.DOLocalRotate(new Vector3(0,180,0), 0.3f).SetEase (Ease.Linear);
			transform.DOMoveZ(velocity.z, 1.5f).SetEase(Ease.OutSine).SetRelative();
			transform.DOLocalRotate(Vector3.zero, 0.3f).SetEase(Ease.Linear);
			mAnimator.CrossFade("dead", 0.15f);
		});
	}

	protected override void Update(){
		base.Update();
		mFollowNode.position = new Vector3 (0, 0, transform.position.z);

		if (target) {
			// Lateral speed sets the lean. With velocity.x = 5 the target is pitch -10, yaw 175,
			// roll 15. The body also bobs 0.3 up and down.
			mBodyRoot.localRotation = Quaternion.Slerp (mBodyRoot.localRotation,
				Quaternion.Euler (-Mathf.Abs (velocity.x * 2), 180 - velocity.x, velocity.x * 3),
				Time.deltaTime * 8);
			mBodyRoot.localPosition = new Vector3 (0, Mathf.Sin (Time.time * 3) * 0.3f);
		}
	}

	/// <summary>
	/// Runs after animation each frame, so the head turn is not overwritten. It aims the LookAt
	/// node 16 units below the target.
	/// </summary>
	void LateUpdate(){
		if (target) {
			mLookAtNode.parent.rotation =
				Quaternion.FromToRotation (mLookAtNode.forward, (target.position + Vector3.down * 16 - mLookAtNode.position).normalized) *
				mLookAtNode.parent.rotation;
		}
	
	}

	void OnDestroy(){
		if (mFollowNode) Destroy (mFollowNode.gameObject);
	}

	void PreAttack(){
		// The upper bound gets +1 because the int Random.Range excludes its maximum; min 2 and max
		// 4 give 2 to 4 shots.
		mAttackTimes = UnityEngine.Random.Range (attribute.attackMinComb, attribute.attackMaxComb + 1);
		mAnimator.CrossFade ("attack01", 0.15f);
		Invoke ("ExcuteAttack", 0.75f);
	}

	void ExcuteAttack(){
		SampleSound2D.PlayEffect ("1028");
		GameManager.PlayITOEffect ("boss03_fire", mLookAtNode, 1).localPosition = new Vector3 (0, 0, 2);

		Grenade grenade = GameManager.PlayITOEffect ("grenade01", null, 5).gameObject.AddComponent<Grenade> ();
		GameManager.TranslateEffectSimulationWorldToCustom (grenade.transform, mFollowNode);
		grenade.ATK = attribute.ATK;
		grenade.boss = this;
		grenade.transform.position = mLookAtNode.position + mLookAtNode.forward * 2;
		Rigidbody rig = grenade.gameObject.AddComponent<Rigidbody> ();
		// Each grenade starts with the boss's forward speed, so the impulse of 32 along the aim is
		// relative to the moving boss.
		rig.velocity = new Vector3 (0, 0, velocity.z);
		rig.AddForce (mLookAtNode.forward * 32, ForceMode.Impulse);
		rig.interpolation = RigidbodyInterpolation.Interpolate;

		// When the count runs out, the closing clip plays and the next volley waits attackCD.
		if(--mAttackTimes > 0){
			Invoke ("ExcuteAttack", attribute.attackCombInterval);
		}else{
			mAnimator.CrossFade ("attack03", 0.15f);
			Invoke ("PreAttack", attribute.attackCD);
		}
	}

	public override void Play(){
		base.Play ();
		Invoke ("PreAttack", attribute.attackCD);
	}
}
