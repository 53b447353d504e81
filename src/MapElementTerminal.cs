/*
 * A map element that, after the base load, can replace its mesh texture with one loaded from
 * Resources, at the path given by the localized text for key @110001.
 */
using LitJson;
using UnityEngine;

public class MapElementTerminal : MapElement
{
    public override MapElementType type
    {
        get { return MapElementType.Terminal; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/Terminal/"; }
    }

    public bool needLocalize = true;

    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);

        if (needLocalize)
        {
            GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture>(GameManager.GetText("@110001"));
        }
    }
}
