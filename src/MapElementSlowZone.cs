/// <summary>
/// Has no behaviour of its own: it carries a drag value, an effect name and a sound key as public
/// fields, with refz fixed at 999999.
/// </summary>
public class MapElementSlowZone : MapElement
{
    public override MapElementType type
    {
        get { return MapElementType.SlowZone; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/SlowZone/"; }
    }

    public override float refz
    {
        get { return 999999f; }
    }

    public float drag = 0.5f;

    public string ITOEffectName = string.Empty;

    public string TriggerSoundKey = string.Empty;
}
