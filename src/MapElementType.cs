/// <summary>
/// Kinds of element a map can hold, from gems to obstacles.
/// </summary>
public enum MapElementType {
	Accelerator,
	AirBlock,
	Animated,
	Gem,
	JumpingPlatform,
	Obstacle,
	SlowZone,
	Terminal,
	Vehicle,
	Walker
}
