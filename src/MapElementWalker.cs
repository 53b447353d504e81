/*
 * A pedestrian driven by a small state machine. Idle waits a random 0.5 to 2.5 seconds, then walks
 * if the box cast ahead is clear or turns otherwise. Walk moves by root motion until an obstacle
 * appears, and turn rotates 90 degrees left, then picks idle or walk. A rigidbody entering its
 * trigger fast and head-on enough kills it: it switches to the ragdoll with a thrown velocity and
 * raises onBeStriked. Enter builds the machine, so Update needs Enter first.
 */
using System;
using LitJson;
using DG.Tweening;
using UnityEngine;

public class MapElementWalker : MapElement
{
    public static Action<MapElementWalker, Collider> onBeStriked = null;

    private ALVOFEN.LiteFSM mGameFSM;
    private Collider mMainCollider;
    private Animator mMainAnimator;
    private Transform mSelfTrans;
    private Transform mRagdollTrans;
    private Transform mWarning;
    private const float cBoxCastDistance = 1f;
    private int mAnimatorWalkingID;
    private float mNextCheckTickTime;

    private Vector3 mBoxCastSize = Vector3.zero;

    /// <summary>
    /// The walking state lives in the animator's walking bool, so the animation and this flag can't
    /// disagree.
    /// </summary>
    private bool isWalking
    {
        get { return mMainAnimator.GetBool(mAnimatorWalkingID); }
        set { mMainAnimator.SetBool(mAnimatorWalkingID, value); }
    }

    public bool hasWarning = true;

    public override void Enter()
    {
        base.Enter();

        // reset layer
        gameObject.layer = GameWorldUtils.Layer_Walker;

        mSelfTrans = transform;
        mMainAnimator = GetComponent<Animator>();
        mMainCollider = GetComponent<Collider>();
        mMainCollider.isTrigger = true;
        mMainAnimator.applyRootMotion = false;
        mRagdollTrans = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Bip001 Pelvis").transform;
        // The extra 1 on y makes the cast much taller; e.g. bounds of 0.6 x 1.8 x 0.6 give half
        // extents of 0.35, 1.9 and 0.35.
        mBoxCastSize = mMainCollider.bounds.size * 0.5f + new Vector3(0.05f, 1f, 0.05f);

        mGameFSM = new ALVOFEN.LiteFSM();
        mGameFSM.Add("walk", OnEnterWalkState, OnUpdateWalkState, OnExitWalkState);
        mGameFSM.Add("idle", OnEnterIdleState, OnUpdateIdleState);
        mGameFSM.Add("turn", OnEnterTurnState);
        mGameFSM.NextState = "idle";

        mAnimatorWalkingID = Animator.StringToHash("walking");
    }

    public override MapElementType type
    {
        get { return MapElementType.Walker; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/Walker/"; }
    }

    public override float refz
    {
        // Follows the pelvis bone's world z, so refz tracks the ragdoll after death; before Enter
        // caches the bone, it falls back to the base value.
        get { return mRagdollTrans ? mRagdollTrans.position.z : base.refz; }
    }

    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        transform.localEulerAngles = new Vector3(0f, (int)jsonData["ry"], 0f);

        if (hasWarning)
        {
            mWarning = YHUtils.Instantiate("Entities/Information/warning", transform).transform;
            mWarning.DOLocalMoveY(0.5f, 0.3f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }

    public override JsonData ToJson()
    {
        JsonData jsonData = base.ToJson();
        jsonData["ry"] = Mathf.RoundToInt(transform.localEulerAngles.y);
        return jsonData;
    }

    public void Death(Vector3 throwVelocity)
    {
        // Disabling the component stops Update, and clearing isRunning blocks further triggers, so
        // death runs only once.
        enabled = false;
        isRunning = false;
        mSelfTrans.DOKill(false);
        mMainCollider.enabled = false;
        mMainAnimator.enabled = false;

        if (mWarning)
        {
            Destroy(mWarning.gameObject);
        }

        var ragdoll = YHUtils.FindGameObjectByName(gameObject, "Bip001");
        ragdoll.SetActive(true);

        foreach (var bone in ragdoll.GetComponentsInChildren<Rigidbody>())
        {
            // Each bone's velocity scales with its height; e.g. a bone at y 2 gets the full
            // throwVelocity, one at y 0.4 gets a fifth of it.
            bone.velocity = bone.position.y * 0.5f * throwVelocity;
        }
    }

    private void Update()
    {
        if (!isRunning)
        {
            return;
        }

        mGameFSM.Update(Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isRunning)
        {
            return;
        }

        Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();

        Vector3 velocity = Vector3.zero;
        float dot = 0f;

        if (rigidbody)
        {
            velocity = rigidbody.velocity;
            // Half the absolute cosine between the hitter's velocity and the line from hitter to
            // walker, so it ranges from 0 to 0.5. A zero velocity normalizes to zero and is
            // ignored as well.
            dot = Mathf.Abs(Vector3.Dot((transform.position - rigidbody.position).normalized, velocity.normalized)) * 0.5f;

            if (dot < 0.15f)
            {
                return; // we exclude too small dot
            }
        }
        else
        {
            return; // we exclude collider with no rigidbody
        }

        // E.g. a head-on dot of 0.5 with mass 120 and speed 20 throws at 20 x 0.5 x 120 / 60 = 20,
        // and the hitter keeps half its speed.
        velocity *= dot * rigidbody.mass / 60f;

        rigidbody.velocity *= 1f - dot;

        Death(velocity);

        if (onBeStriked != null)
        {
            onBeStriked(this, other);
        }
    }

    private bool HasObstacleInView()
    {
        var center = mMainCollider.bounds.center;
        // Casts 1 unit ahead, aligned with the walker, against all layers.
        return Physics.BoxCast(center, mBoxCastSize, mSelfTrans.forward, mSelfTrans.rotation, cBoxCastDistance);
    }

    private void OnEnterWalkState(ALVOFEN.LiteFSMState state)
    {
        isWalking = true;
        mMainAnimator.applyRootMotion = true;
    }

    private void OnUpdateWalkState(ALVOFEN.LiteFSMState state)
    {
        if (HasObstacleInView())
        {
            state.Performer.NextState = "idle";
        }
    }

    private void OnExitWalkState(ALVOFEN.LiteFSMState state)
    {
        mMainAnimator.applyRootMotion = false;
    }

    private void OnEnterIdleState(ALVOFEN.LiteFSMState state)
    {
        isWalking = false;
        mNextCheckTickTime = UnityEngine.Random.Range(0.5f, 2.5f);
    }

    private void OnUpdateIdleState(ALVOFEN.LiteFSMState state)
    {
        if (state.TickTime > mNextCheckTickTime)
        {
            // Idle exits once its random wait has elapsed.
            state.Performer.NextState = HasObstacleInView() ? "turn" : "walk";
        }
    }

    private void OnEnterTurnState(ALVOFEN.LiteFSMState state)
    {
        isWalking = true;
        // Turn has no update handler, so the state is left only by this completion callback.
        // Death's DOKill cancels the tween without completing it, so the callback never fires
        // after death.
        mSelfTrans.DORotate(new Vector3(0f, -90f, 0f), 0.5f).SetEase(Ease.InOutSine).SetRelative().OnComplete(() =>
        {
            state.Performer.NextState = HasObstacleInView() ? "idle" : "walk";
        });
    }
}
