/// <summary>
/// On Enter, finds a child named weaponRocket and attaches a Rocket component to it, exposed
/// through rocket; rocket stays null when the lookup finds nothing.
/// </summary>
public class MapElementJumpingPlatform : MapElement
{
    public override MapElementType type
    {
        get { return MapElementType.JumpingPlatform; }
    }

    public override string resPathPrefix
    {
        get { return "Entities/MapElement/Accelerator/"; }
    }

    public Rocket rocket { get; private set; }

    public override void Enter()
    {
        base.Enter();
        var weaponRocket = YHUtils.FindGameObjectByName(gameObject, "weaponRocket");
        rocket = weaponRocket ? weaponRocket.AddComponent<Rocket>() : null;
    }
}
