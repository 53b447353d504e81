/*
 * A pickup rocket that spins and bobs with a ray-light effect from Awake. AppendToPlayer moves it
 * onto the player's mount point, cancels those loops, eases it to the mount's origin over 0.15
 * seconds and removes the effect.
 */
using UnityEngine;
using DG.Tweening;

public class Rocket : MonoBehaviour
{
    public Transform warHead
    {
        // Looks the warhead child up again on every access rather than caching it.
        get { return YHUtils.FindGameObjectByName(gameObject, "warhead").transform; }
    }

    private Transform mLastRayLightEffect;

    private void Awake()
    {
        mLastRayLightEffect = GameManager.PlayEffect("RayLight", transform);

        transform.DOLocalRotate(new Vector3(0f, 360f, 0f), 3f).SetRelative().SetLoops(-1).SetEase(Ease.Linear);
        transform.DOLocalMoveY(0.3f, 1f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    public Rocket AppendToPlayer(Player player)
    {
        transform.parent = player.rockectMountPoint;
        // Kills the endless spin and bob tweens before easing to the mount, so the rocket settles
        // at zero.
        transform.DOKill(false);
        transform.DOLocalRotate(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        transform.DOLocalMove(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        Destroy(mLastRayLightEffect.gameObject);
        return this;
    }
}
