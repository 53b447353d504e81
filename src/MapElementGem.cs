/*
 * A collectible that spins and bobs once entered. On first contact with a body carrying
 * MotorcycleHost, it plays an explosion, raises the static onHostGetted callback, disables its
 * collider and pops upward. Serialize puts it on the gem layer as a trigger, and ToJson saves only
 * its path and position.
 */
using LitJson;
using DG.Tweening;
using UnityEngine;

public class MapElementGem : MapElement
{
    /// <summary>
    /// Static and shared by every gem, so subscribers hear about each pickup.
    /// </summary>
    public static System.Action onHostGetted = null;

    public override MapElementType type
    {
        get { return MapElementType.Gem; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/Treasure/"; }
    }

    public override void Serialize(JsonData jsonData)
    {
        transform.localPosition = new Vector3((float)(double)jsonData["px"], (float)(double)jsonData["py"], (float)(double)jsonData["pz"]);
        gameObject.layer = GameWorldUtils.Layer_Gem;
        GetComponent<Collider>().isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isRunning)
        {
            return;
        }

        // Searches the touching collider and its ancestors, so a hit on any child collider of the
        // motorcycle still counts.
        Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();

        if (rigidbody && rigidbody.GetComponent<MotorcycleHost>())
        {
            // Clearing isRunning first makes later trigger calls return early, so one gem is
            // collected once.
            isRunning = false;

            GameManager.PlayEffect("Explode", transform).parent = transform.parent;

            if (onHostGetted != null)
            {
                onHostGetted();
            }

            GetComponent<Collider>().enabled = false;

            // Kills the endless spin and bob tweens so they don't fight the pop-up move.
            transform.DOKill(false);
            transform.DOLocalMoveY(1f, 0.3f).SetRelative().SetEase(Ease.OutBack);

            SampleSound2D.PlayEffect("1010");
        }
    }

    public override JsonData ToJson()
    {
        return new JsonData()
        {
            ["path"] = resPathPrefix + name,
            ["px"] = transform.localPosition.x,
            ["py"] = transform.localPosition.y,
            ["pz"] = transform.localPosition.z
        };
    }

    public override void Enter()
    {
        base.Enter();
        transform.DOLocalRotate(new Vector3(0f, 360f, 0f), 1f).SetEase(Ease.Linear).SetRelative().SetLoops(-1, LoopType.Incremental);
        transform.DOLocalMoveY(0.3f, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }
}
