/*
 * Base for placeable level items. Subclasses supply a type and a resource folder, while the base
 * reads and writes position in JSON and marks the item running when the map activates it.
 */
using LitJson;
using UnityEngine;

public abstract class MapElement : MonoBehaviour
{
    public abstract MapElementType type
    {
        get;
    }

    public abstract string resPathPrefix
    {
        get;
    }

    public virtual float refz => transform.localPosition.z;

    public bool isRunning
    {
        get;
        protected set;
    }

    public virtual void Enter()
    {
        isRunning = true;
    }

    /// <summary>
    /// Only x and z come from the data; y is always reset to 0.
    /// </summary>
    public virtual void Serialize(JsonData jsonData)
    {
        transform.localPosition = new Vector3((float)(double)jsonData["px"], 0f, (float)(double)jsonData["pz"]);
    }

    public virtual JsonData ToJson()
    {
        return new JsonData
        {
            ["path"] = resPathPrefix + name,
            ["px"] = transform.localPosition.x,
            ["pz"] = transform.localPosition.z
        };
    }
}

public class MapElementAccelerator : MapElement
{
    public override MapElementType type => MapElementType.Accelerator;

    public override string resPathPrefix => "Entities/MapElement/Accelerator/";
}
