/*
 * Spawns a motorcycle prefab for display only; Awake strips all of its colliders and its root
 * rigidbody, so it takes no part in physics.
 */
using UnityEngine;

public class PreviewMotorcycle : MonoBehaviour
{
    public static PreviewMotorcycle Create(MotorcycleTemplate template, Transform parent)
    {
        var go = YHUtils.Instantiate(template.prefabPath, parent);
        return go.AddComponent<PreviewMotorcycle>();
    }

    private void Awake()
    {
        var cols = GetComponentsInChildren<Collider>();

        foreach (var col in cols)
        {
            DestroyImmediate(col);
        }

        DestroyImmediate(gameObject.GetComponent<Rigidbody>());
    }
}
