/*
 * An obstacle whose physics switch on at Enter, when every child rigidbody becomes non-kinematic
 * and every child collider solid. Its refz is fixed at load.
 */
using LitJson;
using UnityEngine;

public class MapElementObstacle : MapElement
{
    private float mRefz;

    public override MapElementType type
    {
        get { return MapElementType.Obstacle; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/Obstacle/"; }
    }

    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        // Captured once at load, so refz ignores later movement; e.g. a local z of 40 gives a refz
        // of 190.
        mRefz = transform.localPosition.z + 150f;
    }

    public override void Enter()
    {
        base.Enter();
        var rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
        var colliders = gameObject.GetComponentsInChildren<Collider>();

        foreach (var rigidbody in rigidbodies)
        {
            rigidbody.isKinematic = false;
        }

        foreach (var collider in colliders)
        {
            collider.isTrigger = false;
        }
    }

    public override float refz
    {
        get { return mRefz; }
    }
}
