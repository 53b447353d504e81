/*
 * Drives a rider character. Awake caches mount points and Animator parameter hashes, and SetWeapon
 * spawns the weapon model and precomputes the directions used to detect attack targets. Attack
 * plays a random motion of the weapon and starts a coroutine that fires the caller's trigger after
 * the motion's delay. Gun attacks repeat shot by shot while shots remain and the target has HP,
 * aiming IK at the target's spine, then start the cooldown. InterruptAttack resets the same state
 * at any time, and Hurt and ExcuteDeath throw off the hat and weapon as physics objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public enum IKType
    {
        none,
        leftHand,
        rightHand
    }

    /// <summary>
    /// When set, OnAnimatorIK turns the head toward it and, for a hand IK type, pulls that hand
    /// toward it.
    /// </summary>
    public Transform ikTarget;

    public IKType ikType;

    /// <summary>
    /// A child created in Awake; SetWeapon moves it to a height that depends on the weapon.
    /// </summary>
    public Transform attackRefPoint;

    public MeshRenderer crown;

    /// <summary>
    /// Raised when a gun sequence finishes all its shots, carrying the attack interval that the
    /// cooldown now waits.
    /// </summary>
    public Action<float> onGunAttackOver;

    /// <summary>
    /// Raised between gun shots with the number of shots fired so far and the total.
    /// </summary>
    public Action<int, int> onGunAttack;

    public bool attacking;

    private GameObject mWeaponObject;

    private MeleeWeaponTrail mWeaponTrail;

    private GameObject mWeaponFireEffectObject;

    /// <summary>
    /// Offsets in the XZ plane, each attackDistance long, built by SetWeapon for target detection.
    /// </summary>
    public Vector3[] attackDetectDirections;

    private SuitTemplate mSuitTemplate;

    private GameObject mHat;

    private HatTemplate mHatTemplate;

    public Transform hatMountPoint;

    /// <summary>
    /// Shots already fired in the current gun sequence, passed to the trigger as its index.
    /// </summary>
    private int mAttackTimes;

    private Motorcycle mAttackTarget;

    private Action<int> mAttackTrigger;

    private WeaponMotionTemplate mAttackMotion;

    private Transform mBip001Spine;

    private Transform mLeftWeaponMountPoint;

    private Transform mRightWeaponMountPoint;

    private Transform mLastAttackEffect;

    private Animator mAnimator;

    /// <summary>
    /// Start of the cooldown; CanAttack compares Time.time against it plus the attack interval, so
    /// a value of zero means the cooldown is already over.
    /// </summary>
    private float mLastAttackTime;

    private int mSpeedValueID = -1;

    private int mTurnValueID = -1;

    private int mRunningID = -1;

    private int mAniMirrorID = -1;

    private int mDriveStateID = -1;

    private int mShootingID = -1;

    public float aniSpeedValue
    {
        set
        {
            // Damped over 0.15 seconds so that speed changes blend smoothly.
            mAnimator.SetFloat(mSpeedValueID, value, 0.15f, Time.deltaTime);
        }
    }

    public float aniTurnValue
    {
        set
        {
            mAnimator.SetFloat(mTurnValueID, value);
        }
    }

    public bool aniRunning
    {
        set
        {
            mAnimator.SetBool(mRunningID, value);
        }
    }

    public Animator mainAnimator => mAnimator;

    /// <summary>
    /// Searched for through the hierarchy on every read.
    /// </summary>
    public Transform rockectMountPoint => YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponRocket").transform;

    public Transform spinePoint => mBip001Spine;

    public WeaponTemplate weapon
    {
        get;
        private set;
    }

    public WeaponAttributeTemplate weaponAttribute
    {
        get;
        private set;
    }

    public bool weaponVisiable
    {
        get
        {
            // False when no weapon model exists, and setting it has no effect then.
            return mWeaponObject ? mWeaponObject.activeSelf : false;
        }
        set
        {
            if (mWeaponObject)
            {
                mWeaponObject.SetActive(value);
            }
        }
    }

    public SuitTemplate suit
    {
        set
        {
            // A null suit logs an error and keeps the current texture; the skinMesh found by
            // Create must carry a SkinnedMeshRenderer.
            if (value != null)
            {
                mSuitTemplate = value;
                skinMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture = Resources.Load<Texture>(mSuitTemplate.texPath);
            }
            else
            {
                Debug.LogError("角色套装不能为空!!!");
            }
        }
    }

    public GameObject skinMesh
    {
        get;
        private set;
    }

    public HatTemplate hat
    {
        get
        {
            return mHatTemplate;
        }
        set
        {
            // Assigning the same template does nothing. Otherwise the old model is destroyed and,
            // for a non-null template, a new one is mounted at hatMountPoint.
            if (mHatTemplate != value)
            {
                mHatTemplate = value;
                if (mHat)
                {
                    Destroy(mHat);
                }
                if (mHatTemplate != null)
                {
                    mHat = YHUtils.Instantiate(mHatTemplate.prefabPath, hatMountPoint);
                }
            }
        }
    }

    public static Player Create(Transform parent, string skin)
    {
        // The component is added to the instantiated prefab at runtime, and the named skin child
        // is then shown; the suit setter works on that child.
        Player player = YHUtils.Instantiate("Entities/Player/player", parent).AddComponent<Player>();
        player.skinMesh = YHUtils.FindGameObjectByName(player.gameObject, skin);
        player.skinMesh.SetActive(true);
        return player;
    }

    protected virtual void Awake()
    {
        attackRefPoint = YHUtils.AddChild(new GameObject("__AttackRefPoint"), transform).transform;
        hatMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Hat").transform;
        mBip001Spine = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Bip001 Spine").transform;
        crown = YHUtils.Instantiate("Entities/Information/crown", hatMountPoint).GetComponent<MeshRenderer>();
        crown.enabled = false;
        mAnimator = GetComponent<Animator>();
        mSpeedValueID = Animator.StringToHash("SpeedValue");
        mTurnValueID = Animator.StringToHash("TurnValue");
        mRunningID = Animator.StringToHash("Running");
        mAniMirrorID = Animator.StringToHash("AniMirror");
        mShootingID = Animator.StringToHash("Shooting");
        // Stored as a full-path hash because CanAttack compares it with fullPathHash.
        mDriveStateID = Animator.StringToHash("Base Layer.drive");
    }

    private void OnAnimatorIK(int layerIndex)
    {
        if (ikTarget)
        {
            mAnimator.SetLookAtPosition(ikTarget.transform.position);
            if (ikType == IKType.none)
            {
                // Without hand IK, head and body share the look-at. With hand IK, the body stays
                // put, the head looks fully at the target and the chosen hand is pulled halfway
                // toward it.
                mAnimator.SetLookAtWeight(1f, 0.5f, 0.5f);
                return;
            }
            mAnimator.SetLookAtWeight(1f, 0f, 1f);
            AvatarIKGoal avatarIKGoal = (ikType == IKType.leftHand) ? AvatarIKGoal.LeftHand : AvatarIKGoal.RightHand;
            mAnimator.SetIKPosition(avatarIKGoal, ikTarget.transform.position);
            mAnimator.SetIKPositionWeight(avatarIKGoal, 0.5f);
        }
    }

    public void SetWeapon(ShopDataWeapon shopDataWeapon)
    {
        SetWeapon(shopDataWeapon.template, shopDataWeapon.attribute);
    }

    public void SetWeapon(WeaponTemplate weaponTemplate, int weaponLevel)
    {
        // Levels are 1-based and clamped to the list: level 0 uses the first entry, and level 10
        // with three entries uses the third.
        SetWeapon(weaponTemplate, weaponTemplate.attributeList[Mathf.Clamp(weaponLevel - 1, 0, weaponTemplate.attributeList.Count - 1)]);
    }

    public void SetWeapon(WeaponTemplate template, WeaponAttributeTemplate attribute)
    {
        weapon = template;
        weaponAttribute = attribute;
        if (mWeaponObject)
        {
            // DestroyImmediate removes the old model at once rather than at the end of the frame.
            DestroyImmediate(mWeaponObject);
        }
        mWeaponFireEffectObject = null;
        float attackDistance = attribute.attackDistance;
        if (template.type == WeaponType.gun)
        {
            mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponGunL").transform;
            mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponGunR").transform;
            // Gun fan: 11 directions from 60° to 120° in 6° steps. With an attackDistance of 10,
            // the first is (5, 0, 8.66) and the middle one is (0, 0, 10).
            attackDetectDirections = new Vector3[11];
            float step = 60f / (attackDetectDirections.Length - 1);
            for (int i = 0, count = attackDetectDirections.Length; i < count; i++)
            {
                float angle = (60f + i * step) * Mathf.Deg2Rad;
                attackDetectDirections[i] = new Vector3(Mathf.Cos(angle) * attackDistance, 0f, Mathf.Sin(angle) * attackDistance);
            }
        }
        else
        {
            mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponL").transform;
            mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponR").transform;
            if (template.attackMultipleTargets)
            {
                // Multi-target melee uses 7 directions from 0° to 180° in 30° steps, a half circle
                // from +x through +z to -x.
                attackDetectDirections = new Vector3[7];
                float step = 180f / (attackDetectDirections.Length - 1);
                for (int j = 0, count = attackDetectDirections.Length; j < count; j++)
                {
                    float angle = j * step * Mathf.Deg2Rad;
                    attackDetectDirections[j] = new Vector3(Mathf.Cos(angle) * attackDistance, 0f, Mathf.Sin(angle) * attackDistance);
                }
            }
            else
            {
                // Single-target melee checks only straight left and straight right.
                attackDetectDirections = new Vector3[2];
                attackDetectDirections[0] = new Vector3(attackDistance, 0f);
                attackDetectDirections[1] = new Vector3(-attackDistance, 0f);
            }
        }
        if (template.prefabPath != string.Empty)
        {
            // The model starts on the left mount; ResetAttackDirection re-parents it to the side
            // facing the target on each attack.
            mWeaponObject = YHUtils.Instantiate(template.prefabPath, mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * attribute.modelScale);
            mWeaponTrail = YHUtils.FindComponent<MeleeWeaponTrail>(mWeaponObject, "trail");
            mWeaponFireEffectObject = YHUtils.FindGameObjectByName(mWeaponObject, "fire");
            if (mWeaponFireEffectObject)
            {
                mWeaponFireEffectObject.SetActive(false);
            }
            if (mWeaponTrail)
            {
                // The trail and the fire effect start off and are switched on during attacks.
                mWeaponTrail.Emit = false;
                mWeaponTrail.root = transform;
            }
        }
        // The height of attackRefPoint depends on whether the weapon hits multiple targets and
        // whether it has a model.
        if (weapon.attackMultipleTargets)
        {
            attackRefPoint.localPosition = new Vector3(0f, 0.5f, 0f);
        }
        else
        {
            attackRefPoint.localPosition = mWeaponObject ? new Vector3(0f, 1f, -0.25f) : new Vector3(0f, 0.8f, -0.1f);
        }
    }

    public void FlyOut<T>(GameObject go, Vector3 velocity) where T : Collider
    {
        if (go)
        {
            // Detached from the character so it falls on its own; a null object is ignored.
            go.transform.parent = null;
            go.AddComponent<T>();
            Rigidbody rigidbody = go.AddComponent<Rigidbody>();
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            rigidbody.mass = 10f;
            rigidbody.drag = 0.3f;
            rigidbody.velocity = velocity;
        }
    }

    public void ExcuteDeath(Vector3 velocity)
    {
        foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>())
        {
            // Every child Rigidbody becomes dynamic, with its collider enabled and the given
            // velocity.
            rigidbody.isKinematic = false;
            rigidbody.GetComponent<Collider>().enabled = true;
            rigidbody.velocity = velocity;
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        FlyOut<BoxCollider>(mWeaponObject, velocity);
        FlyOut<SphereCollider>(mHat, velocity);
        // Destroy takes effect at the end of the frame, so the remaining lines still run.
        Destroy(this);
        Destroy(mAnimator);
        if (mWeaponTrail)
        {
            Destroy(mWeaponTrail.gameObject);
        }
    }

    public void Hurt(bool mirror, Vector3 rigVelocity)
    {
        // The hat is thrown sideways at 2 units per second, to the left when mirror is set, plus 2
        // up and 4 along z, on top of rigVelocity. Clearing the template lets a later hat
        // assignment spawn a fresh one.
        Vector3 velocity = rigVelocity + new Vector3(mirror ? -2 : 2, 2f, 4f);
        FlyOut<SphereCollider>(mHat, velocity);
        mHat = null;
        mHatTemplate = null;
        mAnimator.SetBool(mAniMirrorID, mirror);
        mAnimator.Play("hurt");
    }

    public bool CanAttack()
    {
        // All three must hold: the interval has passed since mLastAttackTime, layer 0 is not
        // blending, and the current state is the drive state.
        return Time.time - mLastAttackTime > weaponAttribute.attackInterval && !mAnimator.IsInTransition(0) && mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == mDriveStateID;
    }

    public void InterruptAttack(bool killAttackEffect = true)
    {
        // Cancels any running attack coroutine and starts the cooldown from now; stick attacks
        // pass false so that their effect plays out.
        StopAllCoroutines();
        mAnimator.SetBool(mShootingID, false);
        mAttackTrigger = null;
        mAttackTimes = 0;
        mLastAttackTime = Time.time;
        ikTarget = null;
        ikType = IKType.none;
        attacking = false;
        if (mLastAttackEffect && killAttackEffect)
        {
            Destroy(mLastAttackEffect.gameObject);
        }
    }

    public void Attack(Motorcycle target, Action<int> onAttackTrigger)
    {
        mAttackTarget = target;
        mAttackTrigger = onAttackTrigger;
        // Requires a weapon set by SetWeapon with at least one motion, and a non-null target.
        mAttackMotion = weapon.motionList[UnityEngine.Random.Range(0, weapon.motionList.Count)];
        if (weapon.attackEffect != string.Empty)
        {
            mLastAttackEffect = GameManager.PlayITOEffect(weapon.attackEffect, transform, 2f);
            // The effect's first child is mirrored in x when the target is to the left.
            bool right = mAttackTarget.transform.position.x - transform.position.x > 0f;
            if (mLastAttackEffect.childCount > 0)
            {
                mLastAttackEffect.GetChild(0).transform.localScale = new Vector3(right ? 1 : -1, 1f, 1f) * weaponAttribute.modelScale;
            }
        }
        mAnimator.CrossFade(mAttackMotion.key, 0.15f);
        mLastAttackTime = Time.time;
        // Stopping coroutines first lets a new attack replace any running sequence. Weapon types
        // other than gun and stick start no coroutine, so attacking stays true until
        // InterruptAttack.
        StopAllCoroutines();
        attacking = true;
        switch (weapon.type)
        {
            case WeaponType.gun:
                mAnimator.SetBool(mShootingID, true);
                StartCoroutine(ExcuteGunAttack());
                break;
            case WeaponType.stick:
                StartCoroutine(ExcuteStickAttack());
                break;
        }
    }

    private bool ResetAttackDirection()
    {
        // Returns whether the target is to the right in x. weaponMirror swaps which hand holds the
        // weapon, and mirror flips the animation, each relative to that side.
        bool right = mAttackTarget.transform.position.x - transform.position.x > 0f;
        if (mWeaponObject)
        {
            bool rightHand = mAttackMotion.weaponMirror ? !right : right;
            YHUtils.AddChild(mWeaponObject, rightHand ? mRightWeaponMountPoint : mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * weaponAttribute.modelScale);
            if (mWeaponTrail)
            {
                mWeaponTrail.Emit = true;
                mWeaponTrail.emitTime = 2f;
            }
        }
        mAnimator.SetBool(mAniMirrorID, mAttackMotion.mirror ? !right : right);
        return right;
    }

    private IEnumerator ExcuteStickAttack()
    {
        ResetAttackDirection();
        yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);
        // After the motion's delay, waiting for the next fixed update lines the trigger up with a
        // physics step.
        yield return new WaitForFixedUpdate();
        // Melee always reports hit index 0.
        mAttackTrigger?.Invoke(0);
        InterruptAttack(killAttackEffect: false);
    }

    private IEnumerator ExcuteGunAttack()
    {
        bool right = ResetAttackDirection();
        // Each shot repeats the side check and re-aims IK at the target's spine; only
        // single-handed guns also move a hand.
        ikTarget = mAttackTarget.player.spinePoint;
        if (weapon.singleHand)
        {
            ikType = (right ? IKType.rightHand : IKType.leftHand);
        }
        yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);
        yield return new WaitForFixedUpdate();
        if (mWeaponFireEffectObject)
        {
            // Turning the effect off and then on restarts the muzzle effect for every shot.
            mWeaponFireEffectObject.SetActive(false);
            mWeaponFireEffectObject.SetActive(true);
        }
        if (weapon.sound != null)
        {
            SampleSound2D.PlayEffect(weapon.sound.key);
        }
        mAttackTrigger?.Invoke(mAttackTimes);
        // Example with 3 shots: the trigger sees 0, 1 and 2. After the third shot mAttackTimes
        // reaches 3, the sequence ends and onGunAttackOver fires with the interval.
        bool hasAttackTimes = ++mAttackTimes < weaponAttribute.attackTimes;
        // With shots remaining and a live target, the next shot runs in a new coroutine and this
        // one ends.
        if (hasAttackTimes && mAttackTarget && mAttackTarget.HP > 0)
        {
            onGunAttack?.Invoke(mAttackTimes, weaponAttribute.attackTimes);
            StartCoroutine(ExcuteGunAttack());
            yield break;
        }
        mAnimator.SetBool(mShootingID, false);
        mAttackTrigger = null;
        attacking = false;
        ikTarget = null;
        ikType = IKType.none;
        mAttackTimes = 0;
        // If the sequence stopped because the target is gone or has 0 HP, the cooldown is cleared
        // so the next attack may start at once, and onGunAttackOver is not raised.
        if (hasAttackTimes)
        {
            mLastAttackTime = 0f;
            yield break;
        }
        mLastAttackTime = Time.time;
        onGunAttackOver?.Invoke(weaponAttribute.attackInterval);
    }
}
