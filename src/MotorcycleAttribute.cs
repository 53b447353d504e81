/// <summary>
/// Bike attributes; maxHP defaults to 100 and sets the starting HP.
/// </summary>
public class MotorcycleAttribute {
	public int maxHP = 100;
}
