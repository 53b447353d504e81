/// <summary>
/// A Motorcycle subclass with no members of its own.
/// </summary>
public class MotorcycleHost:Motorcycle {
}
