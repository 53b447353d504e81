/*
 * Static helpers for the game world: named physics layer indices, measuring a segment's extent
 * from its mesh bounds, and binding a shadow-map texture together with its size and offset as
 * global shader values.
 */
using LitJson;
using UnityEngine;

public class GameWorldUtils
{
    public const int Layer_Boundary = 8;

    public const int Layer_Wheel = 9;

    public const int Layer_Road = 10;

    public const int Layer_Motor = 11;

    public const int Layer_Gem = 12;

    public const int Layer_AccelerationRibbon = 13;

    public const int Layer_Walker = 14;

    public const int Layer_Vehicle = 15;

    public const int Layer_Rocket = 16;

    public const int Layer_Grenade = 17;

    public const int Layer_Obstacle = 18;

    public const int Layer_SlowZone = 19;

    /// <summary>
    /// Returns the size of the union of all MeshRenderer world bounds under go; other renderer
    /// types are not counted.
    /// </summary>
    public static Vector3 CalcMapSegmentSize(GameObject go)
    {
        Vector3 min = Vector3.one * float.MaxValue;
        Vector3 max = Vector3.one * float.MinValue;
        foreach (MeshRenderer meshRenderer in go.GetComponentsInChildren<MeshRenderer>())
        {
            min = Vector3.Min(min, meshRenderer.bounds.min);
            max = Vector3.Max(max, meshRenderer.bounds.max);
        }
        return max - min;
    }

    public static int CalcMapSegmentLength(GameObject go)
    {
        // Adding 0.1 before truncating keeps values just under an integer from dropping a unit:
        // 29.97 becomes 30 rather than 29.
        return (int)(CalcMapSegmentSize(go).z + 0.1f);
    }

    public static void SetDefaultShadowMap()
    {
        SetShadowMap(Resources.Load<Texture>("DefaultShadowMap"), 1f, 1f, 0f);
    }

    public static void SetShadowMap(Texture tex, float width, float height, float offset)
    {
        if (tex)
        {
            // Marked so that an unused-asset sweep does not unload it while shaders still
            // reference it.
            tex.hideFlags = HideFlags.DontUnloadUnusedAsset;
        }
        Texture globalTexture = Shader.GetGlobalTexture("_Global_ShadowMap");
        // The previous global texture is unloaded before being replaced, unless it is the same
        // texture being set again.
        if (globalTexture && globalTexture != tex)
        {
            Resources.UnloadAsset(globalTexture);
        }
        Shader.SetGlobalTexture("_Global_ShadowMap", tex);
        Shader.SetGlobalFloat("_Global_ShadowMap_Width", width);
        Shader.SetGlobalFloat("_Global_ShadowMap_Height", height);
        Shader.SetGlobalFloat("_Global_ShadowMap_Offset", offset);
    }
}
