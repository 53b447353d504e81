/*
 * Drives a helicopter boss that leans toward its target, bobs in place and fires timed bursts of
 * shots that sweep along the ground toward the target. Play schedules PreAttack after the attack
 * cooldown; PreAttack picks a burst size and fires the first shot through ExcuteAttack, which
 * re-invokes itself at the combo interval until the burst is spent and then schedules PreAttack
 * again. Update keeps easing mShootTargetX toward the target's x, so each shot trails the target's
 * sideways movement. A looping sound starts in Init and is stopped on destroy.
 */
using UnityEngine;
using DG.Tweening;

public class BossCopter : Boss
{
    Transform mBodyRoot;
    Transform mCannon;

    int mAttackTimes;
    int mMaxAttackTimes;
    float mShootTargetX;

    float mLastHitTime;

    protected override void Init()
    {
        base.Init();
        mCannon = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "cannon").transform;
        mBodyRoot = YHUtils.FindGameObjectByName(gameObject, "body").transform;
        SampleSound2D.PlayEffect("1029");
    }

    void OnDestroy()
    {
        if (SampleSound2D.QueryEffect("1029")) SampleSound2D.StopEffect("1029");
    }

    protected override void Update()
    {
        base.Update();
        if(target)
        {
            float factor = Time.deltaTime * 3;
            // Faces the body along the direction from a point 8 units ahead of the target back to
            // the body, and tilts the up vector by horizontal velocity so the craft banks while
            // strafing.
            Quaternion r = Quaternion.LookRotation((mBodyRoot.position - (target.position + Vector3.forward * 8)).normalized, Vector3.up + new Vector3(velocity.x * 0.1f, 0, 0));
            mBodyRoot.rotation = Quaternion.Slerp(mBodyRoot.rotation, r, factor);
            // Bobs the body up and down by at most 0.5 units.
            mBodyRoot.localPosition = new Vector3(0, Mathf.Sin(Time.time * 6) * 0.5f);
            mShootTargetX = Mathf.Lerp(mShootTargetX, target.position.x, factor);
        }
    }

    void PreAttack()
    {
        // The max of the integer Random.Range is exclusive, hence the +1 so attackMaxComb can be
        // rolled.
        mAttackTimes = Random.Range(attribute.attackMinComb, attribute.attackMaxComb + 1);
        mMaxAttackTimes = mAttackTimes;
        // Reads target without a null check, so PreAttack needs a live target when it runs.
        mShootTargetX = target.position.x;
        SampleSound2D.PlayEffect("1030");
        ExcuteAttack();
    }

    void ExcuteAttack()
    {
        // The factor runs from 0 on the first shot toward 1, so the z offset 20 - 23 * factor
        // walks toward the target: a burst of 4 hits offsets 20, 14.25, 8.5 and 2.75.
        float factor = 1f - (float)mAttackTimes / mMaxAttackTimes;
        Vector3 shootTarget = new Vector3(mShootTargetX, 0, target.position.z + Mathf.Lerp(20, -3, factor));
        mCannon.LookAt(shootTarget);
        Transform sparkle = GameManager.PlayITOEffect("weapon11", mCannon, 0.5f);
        sparkle.localPosition = new Vector3(0, 0, 1.5f);
        GameManager.TranslateEffectSimulationWorldToCustom(sparkle, mCannon);
        Transform lazer = GameManager.PlayITOEffect("saoshedandao", mCannon, 0.15f);
        lazer.localPosition = new Vector3(0, 0, 2f);
        lazer.DOLocalMoveZ(Random.Range(12f, 24f), 0.15f).SetEase(Ease.Linear);
        Transform mark = GameManager.PlayITOEffect("saoshedibiao", null, 1f);
        mark.position = shootTarget;
        Collider[] cols = new Collider[1];
        // Allows at most one hit per 0.25 seconds, testing a 0.5 radius sphere one unit behind the
        // marker against the Motor layer.
        if (Time.time - mLastHitTime > 0.25f && Physics.OverlapSphereNonAlloc(shootTarget - Vector3.forward, 0.5f, cols, YHUtils.NameToLayer("Motor")) == 1)
        {
            Motorcycle motor = cols[0].GetComponentInParent<Motorcycle>();
            if(motor)
            {
                mLastHitTime = Time.time;
                GameManager.PlayITOEffect("hit", motor.transform, 1f).localPosition = new Vector3(0, 1f, 0);
                motor.BeAttacked(attribute.ATK);
            }
        }
        mAttackTimes--;
        // Repeats by method name, so renaming ExcuteAttack or PreAttack breaks the loop.
        if (mAttackTimes > 0) Invoke("ExcuteAttack", attribute.attackCombInterval);
        else
        {            
            Invoke("PreAttack", attribute.attackCD);
            AudioSource playing = SampleSound2D.QueryEffect("1030");
            if(playing)
            {
                // Kills earlier tweens on the source first; SetTarget ties the new fade to it so a
                // later DOKill can find it.
                playing.DOKill();
                DOTween.To(() => playing.volume, v => playing.volume = v, 0f, 0.3f).SetEase(Ease.Linear).SetTarget(playing);
            }
        }
    }

    public override void Play()
    {
        base.Play();
        Invoke("PreAttack", attribute.attackCD);
    }
}
