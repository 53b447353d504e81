/// <summary>
/// Boss kinds that a BossTemplate's type field selects.
/// </summary>
public enum BossType {
	car,
	copter,
	beast
}
